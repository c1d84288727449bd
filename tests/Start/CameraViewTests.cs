/*
 * Tests for the table camera view logic. Each test builds a bare rig with a main camera plus a
 * ViewManager and ViewController on one object, and wires their private fields by reflection.
 * Tests then switch views directly, tap arrow keys or change control mode. They assert the current
 * view, the tweened rig transform, the view-change events and hint animator triggers.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The table camera: preset views, look keys within the views a control mode allows, and the view hints.
    /// </summary>
    public class CameraViewTests : EngineTest
    {
        /// <summary>
        /// Set by Build and shared by the tests; each test calls Build before touching them.
        /// </summary>
        private ViewManager views;
        private ViewController controller;
        private Transform rig;
        private Camera cam;

        /// <summary>
        /// The camera sits under the rig object that ViewManager moves, so view tweens move the
        /// rig. A disabled RuleBookController is added by default; withRuleBook false leaves it
        /// out.
        /// </summary>
        private void Build(ViewController.ControlMode mode = ViewController.ControlMode.CardGameDefault, bool withRuleBook = true)
        {
            EngineHost.Build(() =>
            {
                rig = new GameObject("CameraRig").transform;
                GameObject camObj = new GameObject("Camera");
                camObj.transform.SetParent(rig);
                camObj.tag = "MainCamera";
                cam = camObj.AddComponent<Camera>();
                GameObject managers = new GameObject("ViewManager");
                views = managers.AddComponent<ViewManager>();
                controller = managers.AddComponent<ViewController>();
                Set(views, "cameraParent", rig);
                Set(views, "pixelCamera", cam);
                Set(views, "controller", controller);
                Set(controller, "controlMode", mode);
                if (withRuleBook)
                {
                    new GameObject("RuleBook").AddComponent<RuleBookController>().enabled = false;
                }
            });
            // One frame lets the components run their startup before a test drives them.
            EngineHost.RunFrame();
        }

        /// <summary>
        /// Half a second is longer than the 0.25 s view tween, so each look fully settles before
        /// the next.
        /// </summary>
        private void Look(KeyCode key)
        {
            Input.TapKey(key);
            EngineHost.RunSeconds(0.5f);
        }

        /// <summary>
        /// A view switch tweens the rig to the Board preset and raises ViewChanged with (to, from).
        /// This call also leaves the controller locked.
        /// </summary>
        [Fact]
        public void SwitchingViewTweensTheCameraToThePresetAndTellsListeners()
        {
            Build();
            Assert.Equal(View.Default, views.CurrentView);
            List<(View, View)> changes = new List<(View, View)>();
            views.ViewChanged += (to, from) => changes.Add((to, from));

            views.SwitchToView(View.Board, false, true);
            EngineHost.RunSeconds(0.1f);
            // After 0.1 s the rig is still moving, which shows the switch is a tween rather than a
            // jump.
            Assert.NotEqual(new Vector3(0.475f, 9.71f, -1.36f), rig.localPosition);
            EngineHost.RunSeconds(0.15f);
            // By 0.25 s the rig rests exactly at the Board preset, with a 50 degree field of view.
            Assert.Equal(new Vector3(0.475f, 9.71f, -1.36f), rig.localPosition);
            Assert.Equal(50f, cam.fieldOfView);
            Assert.Equal(new[] { (View.Board, View.Default) }, changes);
            Assert.Equal(ViewLockState.Locked, controller.LockState);

            // Switching to the current view and pressing Up while locked must raise no further
            // change event.
            views.SwitchToView(View.Board);
            Look(KeyCode.UpArrow);
            Assert.Single(changes);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Walks the default card-game mode. Up goes from Default to Board and two more Ups reach
        /// OpponentQueue. Right from there reaches Consumables. Down returns to Default and two
        /// more Downs reach Hand.
        /// </summary>
        [Fact]
        public void LookKeysStepThroughTheAllowedViewsAndSideKeysTakeTheShortcuts()
        {
            Build();
            Look(KeyCode.UpArrow);
            Assert.Equal(View.Board, views.CurrentView);
            Look(KeyCode.UpArrow);
            Look(KeyCode.UpArrow);
            Assert.Equal(View.OpponentQueue, views.CurrentView);
            Look(KeyCode.RightArrow);
            Assert.Equal(View.Consumables, views.CurrentView);
            Look(KeyCode.DownArrow);
            Assert.Equal(View.Default, views.CurrentView);
            Look(KeyCode.DownArrow);
            Look(KeyCode.DownArrow);
            Assert.Equal(View.Hand, views.CurrentView);

            // Setting the lock by hand makes the arrow keys stop changing views.
            controller.LockState = ViewLockState.Locked;
            Look(KeyCode.UpArrow);
            Assert.Equal(View.Hand, views.CurrentView);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData("Part1_Cabin", true)]
        [InlineData("Part3_Cabin", false)]
        public void MapModeFallsBackToTheMapAndLeavesOutTheAerialViewInPart3(string scene, bool aerial)
        {
            // The scene is loaded before Build so the controller sees which part is active. The
            // aerial map view is allowed in Part1_Cabin but not in Part3_Cabin.
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            Build();

            // Entering map mode moves the camera to MapDefault, because the previous view is not
            // allowed in that mode.
            controller.SwitchToControlMode(ViewController.ControlMode.Map, true);
            Assert.Equal(View.MapDefault, views.CurrentView);
            Assert.Equal(aerial, controller.CurrentControlModeAllowsView(View.MapArial));
            Assert.True(controller.CurrentControlModeAllowsView(View.MapDeckReview));
            Assert.False(controller.CurrentControlModeAllowsView(View.Board));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The right-hand hint shows on the board once the queue mechanic is learned and it is the
        /// player's main phase. Visiting the queue view records ViewQueue as learned and hides the
        /// hint.
        /// </summary>
        [Fact]
        public void ViewHintsTeachTheQueueViewAndHideOnceItIsSeen()
        {
            Build();
            Animator right = null;
            EngineHost.Build(() =>
            {
                UIManager ui = new GameObject("UI").AddComponent<UIManager>();
                GameObject hint = new GameObject("HintRight");
                right = hint.AddComponent<Animator>();
                hint.AddComponent<AnimatingSprite>();
                Set(ui, "controlsHintRight", right);
                // The TurnManager is disabled so it only supplies phase state and never runs
                // turns.
                new GameObject("Turns").AddComponent<TurnManager>().enabled = false;
            });
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            SetPlayerMainPhase();

            views.SwitchToView(View.Board);
            Assert.True(right.IsTriggerSet("show"));
            views.SwitchToView(View.OpponentQueue);

            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.ViewQueue));
            Assert.True(right.IsTriggerSet("hide"));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// IsPlayerTurn and PlayerPhase are set through reflection, and the derived
        /// IsPlayerMainPhase is checked to confirm the setup took.
        /// </summary>
        private static void SetPlayerMainPhase()
        {
            TurnManager turns = Object.FindObjectOfType<TurnManager>();
            typeof(TurnManager).GetProperty("IsPlayerTurn").SetValue(turns, true);
            typeof(TurnManager).GetProperty("PlayerPhase").SetValue(turns, TurnManager.PlayerTurnPhase.Main);
            Assert.True(turns.IsPlayerMainPhase);
        }
    }
}
