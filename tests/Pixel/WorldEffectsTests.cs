/*
 * Drives pixel-world camera effects, the boss-count condition and the wizard monocle through a
 * loaded PixelWorldScene, then checks what they visibly change. Each test loads the scene and
 * advances the engine by frames or seconds through EngineHost. It then asserts on coroutine
 * timing, camera position, the fade layer, an object's active flag or a camera's culling mask.
 * Transition and Wrap let one theory pick a transition coroutine by name and see the moment it
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// Camera effects and transitions, the boss count, and the monocle's sight.
    /// </summary>
    public class WorldEffectsTests : EngineTest
    {
        /// <summary>
        /// Maps a theory name to its transition coroutine. Any name not listed, "brush" included,
        /// falls to the brush transition. The npc transition is given a blank sprite and the
        /// origin.
        /// </summary>
        private static IEnumerator Transition(GBC.CameraEffects effects, string name)
        {
            switch (name)
            {
                case "npc":
                    return effects.NPCTransitionOut(new Sprite(), Vector3.zero);
                case "quill":
                    return effects.QuillTransitionOut();
                case "scanner":
                    return effects.ScannerTransitionOut();
                case "camera":
                    return effects.CameraTransitionOut();
                default:
                    return effects.BrushTransitionOut();
            }
        }

        /// <summary>
        /// Each case gives the transition's expected length. The test brackets it by 0.05 s on
        /// either side: for "quill" at 1.5 the coroutine must still be running at 1.45 s and must
        /// be finished by 1.55 s.
        /// </summary>
        [Theory]
        [InlineData("npc", 1.9f)]
        [InlineData("quill", 1.5f)]
        [InlineData("scanner", 1.85f)]
        [InlineData("camera", 1.35f)]
        [InlineData("brush", 3f)]
        public void TransitionsTakeTheirTime(string name, float seconds)
        {
            PixelWorldScene scene = PixelWorldScene.Load();
            bool done = false;
            // done turns true only after the inner transition has finished, so it marks the end of
            // the transition.
            scene.Effects.StartCoroutine(Wrap(Transition(scene.Effects, name), () => done = true));

            EngineHost.RunSeconds(seconds - 0.05f);
            Assert.False(done);
            EngineHost.RunSeconds(0.1f);
            Assert.True(done);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Yielding an IEnumerator from a Unity coroutine runs it as a nested coroutine to its end,
        /// and only then does the callback run, once.
        /// </summary>
        private static IEnumerator Wrap(IEnumerator inner, System.Action then)
        {
            yield return inner;
            then();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ShakeMovesTheCameraUnlessShakingIsOff(bool disabled)
        {
            // The option is global, so the finally block sets it back to false for later tests
            // even when an assertion fails.
            GameOptions.Options.screenshakeDisabled = disabled;
            try
            {
                PixelWorldScene scene = PixelWorldScene.Load();
                EngineHost.RunFrame();

                scene.Effects.Shake(0.5f, 1f);
                bool moved = false;
                // Thirty frames are sampled, and any frame with the camera off the origin counts
                // as movement. A shake that has already settled back to zero still registers.
                for (int i = 0; i < 30; i++)
                {
                    EngineHost.RunFrame();
                    moved |= scene.Effects.transform.position != Vector3.zero;
                }

                // With shaking on, the camera must have left the origin at least once. With it
                // off, the camera must have stayed at the origin in all thirty frames.
                Assert.Equal(!disabled, moved);
                AssertNoEngineErrors();
            }
            finally
            {
                GameOptions.Options.screenshakeDisabled = false;
            }
        }

        [Fact]
        public void FlashFadesToWhiteAndBackThenClearsTheFade()
        {
            PixelWorldScene scene = PixelWorldScene.Load();
            EngineHost.RunFrame();
            SpriteRenderer layer = scene.Fade.GetComponent<SpriteRenderer>();

            // The fade state, the near-white colour and the doubled speed are checked with no
            // frame run after Flash(0.5f), so Flash must set all three at once.
            scene.Effects.Flash(0.5f);
            Assert.Equal("fade_out", scene.Fade.CurrentStateName);
            Assert.Equal(GameColors.Instance.nearWhite, layer.color);
            Assert.Equal(2f, scene.Fade.speed);
            // At 0.55 s, just past the 0.5 s flash, the animator has turned to "fade_in". A
            // further 0.5 s later the layer is fully transparent and the speed is back to 1.
            EngineHost.RunSeconds(0.55f);
            Assert.Equal("fade_in", scene.Fade.CurrentStateName);
            EngineHost.RunSeconds(0.5f);

            Assert.Equal(0f, layer.color.a);
            Assert.Equal(1f, scene.Fade.speed);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(1, 2, false)]
        [InlineData(2, 2, true)]
        public void ObjectsShowOnceEnoughBossesAreBeaten(int beaten, int needed, bool shown)
        {
            // Bosses are marked beaten in this order, so beaten = 1 completes only the Grimora
            // event. With needed = 2 the statue stays hidden until both are done.
            StoryEvent[] bosses = { StoryEvent.GBCGrimoraDefeated, StoryEvent.GBCLeshyDefeated };
            for (int i = 0; i < beaten; i++)
            {
                StoryEventsData.SetEventCompleted(bosses[i]);
            }
            GameObject statue = null;
            PixelWorldScene.Load(extras: s =>
            {
                statue = new GameObject("Statue");
                ActiveIfGBCBossesDefeated condition = statue.AddComponent<ActiveIfGBCBossesDefeated>();
                Set(condition, "numBosses", needed);
                Set(condition, "activeIfConditionMet", true);
            });
            // One frame lets the condition component apply its check before activeSelf is read.
            EngineHost.RunFrame();

            Assert.Equal(shown, statue.activeSelf);
        }

        [Fact]
        public void MonocleShowsTheWizardLayerAndUnlocksTheMarkingChest()
        {
            GainMonocleVolume monocle = null;
            WizardMarkingChest chest = null;
            Camera pixelCamera = null;
            // The chest is given the monocle's ObjectSaveState, so the chest's collider follows
            // the monocle's saved state. It is disabled at first and enabled once the monocle is
            // taken.
            System.Action<PixelWorldScene> build = s =>
            {
                WizardMonocleEffect effect = new GameObject("MonocleEffect").AddComponent<WizardMonocleEffect>();
                pixelCamera = new GameObject("PixelCamera").AddComponent<Camera>();
                // The culling mask starts at 0, so a later value equal to the WizardEyeVisible bit
                // can only come from the monocle effect.
                pixelCamera.cullingMask = 0;
                Set(effect, "pixelCamera", pixelCamera);
                monocle = PixelWorldScene.MakeVolume<GainMonocleVolume>("Monocle", m => m.gameObject.AddComponent<ObjectSaveState>());
                Set(monocle, "textLines", new List<string> { "A monocle." });
                chest = PixelWorldScene.MakeVolume<WizardMarkingChest>("Chest", c => Set(c, "saveState", monocle.GetComponent<ObjectSaveState>()));
                Set(chest, "textLines", new List<string> { "Marked." });
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Tower", build);
            EngineHost.RunFrame();
            Assert.False(chest.GetComponent<Collider2D>().enabled);

            scene.Use(monocle);
            scene.RunUntil(() => !monocle.PlayingMessage);
            // Shifting 1 by the layer index gives that layer's single bit in a mask; layer 8, for
            // example, gives 256.
            int layer = 1 << LayerMask.NameToLayer("WizardEyeVisible");
            Assert.Equal(layer, pixelCamera.cullingMask);
            Assert.False(Get<SpriteRenderer>(monocle, "monocleRenderer").enabled);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.GBCMonocleFound));
            // The chest's collider is checked only after one more frame has run since the monocle
            // message ended.
            EngineHost.RunFrame();
            Assert.True(chest.GetComponent<Collider2D>().enabled);

            // After the tower is loaded again, the wizard layer is still shown and the monocle's
            // collider is off. The found state outlives the scene load.
            SceneManager.LoadScene("GBC_Tower");
            EngineHost.RunFrame();
            Assert.Equal(layer, pixelCamera.cullingMask);
            Assert.False(monocle.GetComponent<Collider2D>().enabled);
            AssertNoEngineErrors();
        }
    }
}
