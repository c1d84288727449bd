/*
 * Builds a CandleHolder by hand and checks how it shows the player's lives. The holder gets three
 * flame animators, three hidden smoke objects and an extra candle, which are injected into its
 * private fields. One theory runs the blow-out and replenish sequences, then checks lives, the
 * camera view, the flame animator states and the timed smoke. The other theory checks which
 * candles are active after the first frame for a given maximum number of lives. Each holder is
 * created inside the BattleScene.Build callback, and the tests read the flames, smoke and
 * extraCandle fields kept by this class.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class CandleTests : EngineTest
    {
        /// <summary>
        /// These three fields are reassigned by every BuildCandles call, so they always refer to
        /// the most recently built holder's objects.
        /// </summary>
        private List<Animator> flames;
        private List<GameObject> smoke;
        private GameObject extraCandle;

        private CandleHolder BuildCandles(BattleScene scene)
        {
            // Every part is parented under one holder object, and its private fields are filled by
            // name with Set. The holder's Animator is added before the CandleHolder so the "anim"
            // field can be fetched from the same object.
            GameObject holderObj = new GameObject("CandleHolder");
            flames = new List<Animator>();
            smoke = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                GameObject flame = new GameObject("Flame" + i);
                flame.transform.SetParent(holderObj.transform);
                flames.Add(flame.AddComponent<Animator>());
                GameObject smokeObj = new GameObject("Smoke" + i);
                smokeObj.transform.SetParent(holderObj.transform);
                // Smoke starts inactive so a test can tell whether the blow-out sequence switched
                // it on.
                smokeObj.SetActive(false);
                smoke.Add(smokeObj);
            }
            extraCandle = new GameObject("ExtraCandle");
            extraCandle.transform.SetParent(holderObj.transform);
            holderObj.AddComponent<Animator>();
            CandleHolder holder = holderObj.AddComponent<CandleHolder>();
            Set(holder, "anim", holderObj.GetComponent<Animator>());
            Set(holder, "flames", flames);
            Set(holder, "smoke", smoke);
            Set(holder, "extraCandle", extraCandle);
            return holder;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LosingBlowsOutTheLastLitFlameWithSmokeUnlessABossDidIt(bool fromBoss)
        {
            RunState.Run.maxPlayerLives = 2;
            RunState.Run.playerLives = 2;
            CandleHolder holder = null;
            // The holder is captured from the build callback. RunFrame then lets its start-up
            // logic hide or show candles before the first assertion.
            BattleScene scene = BattleScene.Build(s => holder = BuildCandles(s));
            EngineHost.RunFrame();
            // With two maximum lives the extra candle stays hidden.
            Assert.False(extraCandle.activeSelf);

            scene.Run(holder.BlowOutCandleSequence(fromBoss));

            Assert.Equal(1, RunState.Run.playerLives);
            Assert.Equal(View.Candles, scene.Views.CurrentView);
            // Going from 2 lives to 1 blows out the flame at index 2. Its smoke shows only when
            // the loss did not come from a boss, so fromBoss true expects the smoke to stay off.
            Assert.Equal("candle_blowout", flames[2].CurrentStateName);
            Assert.Equal(!fromBoss, smoke[2].activeSelf);
            // Twenty seconds is long enough for the smoke to be switched off again on its own.
            EngineHost.RunSeconds(20f);
            Assert.False(smoke[2].activeSelf);

            scene.Run(holder.ReplenishFlamesSequence());
            Assert.Equal("candle_light", flames[2].CurrentStateName);
            // Flame 0 was never animated, so its state name is still null.
            Assert.Null(flames[0].CurrentStateName);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(3, 2)]
        [InlineData(2, 1)]
        public void TheThirdCandleStandsOnlyWithMoreThanTwoLives(int maxLives, int lives)
        {
            RunState.Run.maxPlayerLives = maxLives;
            RunState.Run.playerLives = lives;
            BattleScene.Build(s => BuildCandles(s));
            EngineHost.RunFrame();

            // With (3, 2) the extra candle and flames 0 and 1 are active. With (2, 1) the extra
            // candle is hidden and only flame 0 is checked as active. In both cases flame 2 is
            // inactive.
            Assert.Equal(maxLives > 2, extraCandle.activeSelf);
            Assert.True(flames[0].gameObject.activeSelf);
            if (maxLives > 2)
            {
                Assert.True(flames[1].gameObject.activeSelf);
            }
            Assert.False(flames[2].gameObject.activeSelf);
            AssertNoEngineErrors();
        }
    }
}
