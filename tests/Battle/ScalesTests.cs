/*
 * Tests the Part 1 scales. Each damage point drops one weight, the scales tilt with the balance
 * and the eyelid angle follows, the reset sequence clears everything, and Ctrl+Shift+C deals one
 * damage only when debug keys are enabled. Angles are compared as signed values through Signed.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class ScalesTests : EngineTest
    {
        [Theory]
        [InlineData(false, 3, -18f, 23f)]
        [InlineData(true, 2, 12f, 8f)]
        [InlineData(false, 7, -30f, 23f)]
        public void DamageDropsAWeightPerPointAndTiltsTheScalesSixDegreesAPoint(bool toPlayer, int damage, float tilt, float lowerEyelid)
        {
            BattleScene scene = BattleScene.Build();
            scene.Run(scene.Life.Initialize(true));

            scene.Run(scene.Life.ShowDamageSequence(damage, damage, toPlayer));
            EngineHost.RunSeconds(0.5f);

            // Damage to the player counts as negative balance. The tilt is -6 degrees per point,
            // so +3 gives -18 and -2 gives +12, while +7 stops at -30.
            Assert.Equal(toPlayer ? -damage : damage, scene.Life.Balance);
            Assert.Equal(View.Scales, scene.Views.CurrentView);
            Transform side = Get<Transform>(scene.Scales, toPlayer ? "playerSide" : "opponentSide");
            // One Rigidbody weight per damage point is expected under the scales, for example 7
            // weights for 7 damage.
            Assert.Equal(damage, scene.Scales.GetComponentsInChildren<Rigidbody>().Length);
            Assert.Equal(tilt, Signed(Get<Transform>(scene.Scales, "rotator").localEulerAngles.y), 2);
            Assert.Equal(lowerEyelid, Signed(Get<Transform>(scene.Scales, "lowerEyelid").localEulerAngles.x), 2);
            Assert.NotNull(side);
            AssertNoEngineErrors();
        }

        private static float Signed(float angle)
        {
            // Folds Unity's 0..360 Euler angle into -180..180, so 342 becomes -18.
            return angle > 180f ? angle - 360f : angle;
        }

        [Fact]
        public void ResetClearsTheWeightsAndTheTally()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            scene.Run(scene.Life.ShowDamageSequence(4, 4, false));

            scene.Run(scene.Life.ShowResetSequence());
            // The 3.5 seconds cover the reset animation; afterwards the balance is 0, no weights
            // remain, and the view is back to default.
            EngineHost.RunSeconds(3.5f);

            Assert.Equal(0, scene.Life.Balance);
            Assert.Empty(scene.Scales.GetComponentsInChildren<Rigidbody>());
            Assert.Equal(View.Default, scene.Views.CurrentView);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void DebugKeysCtrlShiftCDealOneDamageToTheOpponent(bool debugKeys, int damage)
        {
            // The flag is set before the scene is built, so each case runs with debug keys either
            // on or off.
            ScriptDefines.DEBUG_KEYS_ENABLED = debugKeys;
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            Input.SetKey(KeyCode.LeftControl, true);
            Input.SetKey(KeyCode.LeftShift, true);
            // A frame runs between holding the modifiers and tapping C, so both keys are already
            // down when C arrives.
            EngineHost.RunFrame();
            Input.TapKey(KeyCode.C);
            EngineHost.RunSeconds(1f);

            Assert.Equal(damage, scene.Life.OpponentDamage);
            AssertNoEngineErrors();
        }
    }
}
