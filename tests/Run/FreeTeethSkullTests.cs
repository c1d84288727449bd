/*
 * Checks that the skull shows one tooth for each of the run's skullTeeth, taken from five
 * templates, and that clicking a tooth moves it from skullTeeth into currency. It also checks that
 * RefreshTeeth leaves a count from 1 to 5, with the same number of teeth shown.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class FreeTeethSkullTests : EngineTest
    {
        [Fact]
        public void EachOfTheRunsSkullTeethIsShownAndAClickedToothBecomesATooth()
        {
            RunState.Run.Initialize();
            RunState.Run.skullTeeth = 3;
            RunState.Run.currency = 0;
            FreeTeethSkull skull = Make<FreeTeethSkull>("Skull", s =>
            {
                List<GenericMainInputInteractable> templates = new List<GenericMainInputInteractable>();
                // Five templates, each with a collider so the fake pointer ray can hit it.
                for (int i = 0; i < 5; i++)
                {
                    GameObject tooth = new GameObject("Tooth" + i);
                    tooth.transform.SetParent(s.transform, false);
                    tooth.AddComponent<BoxCollider>();
                    templates.Add(tooth.AddComponent<GenericMainInputInteractable>());
                }
                Set(s, "teethObjects", templates);
            });
            Tests.Battle.BattleScene.Build();
            EngineHost.RunFrame();
            List<GenericMainInputInteractable> shown = new List<GenericMainInputInteractable>(skull.GetComponentsInChildren<GenericMainInputInteractable>());
            // With skullTeeth at 3, only three of the five templates are shown.
            Assert.Equal(3, shown.Count);

            // The click is simulated by aiming the pointer ray at the second shown tooth, then
            // tapping the mouse button.
            Physics.PointerHit = shown[1].GetComponent<Collider>();
            EngineHost.RunFrame();
            Input.TapKey(KeyCode.Mouse0);
            EngineHost.RunFrames(40);

            Assert.Equal(2, RunState.Run.skullTeeth);
            Assert.Equal(1, RunState.Run.currency);
            Assert.Equal(2, skull.GetComponentsInChildren<GenericMainInputInteractable>().Length);

            skull.RefreshTeeth();
            EngineHost.RunFrame();
            // The refreshed count is random, so only its range and the number of shown teeth are
            // checked.
            Assert.InRange(RunState.Run.skullTeeth, 1, 5);
            Assert.Equal(RunState.Run.skullTeeth, skull.GetComponentsInChildren<GenericMainInputInteractable>().Length);
            AssertNoEngineErrors();
        }
    }
}
