/*
 * Drives the start menu's options panel through real clicks and key taps, then checks stored
 * options, screen and quality settings, language, save data and the gamma post-process. Each test
 * opens the panel through OpenOptions, which plays the Options card from the start screen and
 * waits out its transition. Dispose puts back the screen modes, resolution and quality level,
 * since the video tests change these process-wide values.
 */
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The options panel of the start menu: tabs, controls, video settings, language switch, save reset, gamma.
    /// </summary>
    public class OptionsTests : EngineTest
    {
        public override void Dispose()
        {
            // The default mode list and 1920 × 1080 fullscreen restored here are the starting
            // state OpenOptions sees.
            Screen.resolutions = new[] { Res(1280, 720, 60), Res(1920, 1080, 60) };
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.SetQualityLevel(2);
            base.Dispose();
        }

        private static StartScene OpenOptions()
        {
            StartScene scene = StartScreenTests.Revisit();
            scene.PlayCard(StartScreenTests.Card(scene, MenuAction.Options));
            // One second lets the card play and the panel open before a test clicks anything.
            EngineHost.RunSeconds(1f);
            return scene;
        }

        private static void Press(Component control, string button)
        {
            StartScene.Click(Get<GenericUIButton>(control, button));
        }

        private static Resolution Res(int width, int height, int refreshRate)
        {
            return new Resolution { width = width, height = height, refreshRate = refreshRate };
        }

        [Fact]
        public void OptionsScreenShowsTheStoredOptionsAndKeepsWhatThePlayerChanges()
        {
            StartScene scene = OpenOptions();
            // Dialogue speed starts at 4, and the plus press leaves it at 4, so the value is held
            // at that level.
            Assert.Equal(4, scene.DialogueSpeed.Value);

            Press(scene.DialogueSpeed, "plusButton");
            Assert.Equal(4, GameOptions.Options.dialogueSpeed);
            EngineHost.RunSeconds(0.2f);
            // For a short time after the press, the label changes to other text that still begins
            // with D, then goes back to its plain name by 1.2 s.
            Assert.StartsWith("D", scene.DialogueSpeedLabel.Text);
            Assert.NotEqual("Dialogue Speed", scene.DialogueSpeedLabel.Text);
            EngineHost.RunSeconds(1f);
            Assert.Equal("Dialogue Speed", scene.DialogueSpeedLabel.Text);

            Press(scene.Screenshake, "toggleButton");
            Assert.True(GameOptions.Options.screenshakeDisabled);

            // Selecting a tab shows only its group and gives its tab the selected sprite.
            StartScene.Click(scene.Tabs[2]);
            Assert.True(scene.TabGroups[2].activeSelf);
            Assert.False(scene.TabGroups[0].activeSelf);
            Assert.Equal("tab_selected", scene.Tabs[2].GetComponent<SpriteRenderer>().sprite.name);
            Press(scene.MasterVolume, "minusButton");
            Assert.Equal(5, GameOptions.Options.masterVolume);

            // Backspace closes the panel, and leaving writes the options to PlayerPrefs, so the
            // values are read back from the stored JSON.
            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunSeconds(1f);
            Assert.False(scene.OptionsObject.activeSelf);
            OptionsSaveData saved = SaveManager.FromJSON<OptionsSaveData>(PlayerPrefs.GetString("OptionsData"));
            Assert.Equal(5, saved.masterVolume);
            Assert.Equal(4, saved.dialogueSpeed);
            Assert.True(saved.screenshakeDisabled);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData("apply")]
        [InlineData("tab")]
        [InlineData("leave")]
        public void VideoChangesWaitForApplyTabChangeOrLeaving(string trigger)
        {
            // Two 1280 × 720 modes differ only in refresh rate; an index of 1 for the current 1920
            // × 1080 means only one 1280 × 720 entry comes before it.
            Screen.resolutions = new[] { Res(1280, 720, 60), Res(1280, 720, 144), Res(1920, 1080, 60), Res(800, 400, 60) };
            StartScene scene = OpenOptions();
            StartScene.Click(scene.Tabs[1]);
            Assert.Equal(1, scene.Resolution.Value);

            Press(scene.Resolution, "leftButton");
            Press(scene.Quality, "leftButton");
            Assert.Equal(0, scene.Resolution.Value);
            // Changing the fields alone does not touch the screen; the width stays 1920 until one
            // of the three triggers runs.
            Assert.Equal(1920, Screen.width);

            if (trigger == "apply")
            {
                StartScene.Click(scene.ApplyGraphics);
            }
            else if (trigger == "tab")
            {
                StartScene.Click(scene.Tabs[0]);
            }
            else
            {
                Input.TapKey(KeyCode.Backspace);
                EngineHost.RunSeconds(1f);
            }
            Assert.Equal(1280, Screen.width);
            Assert.Equal(720, Screen.height);
            // Quality also stepped down by one, from 2 to 1, when the pending changes were
            // applied.
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            AssertNoEngineErrors();
        }

        [Fact]
        public void LanguageSwitchShowsTheButtonInTheTargetLanguageAndRestartsTheStartScreen()
        {
            StartScene scene = OpenOptions();
            // The relaunch button appears only once a different language is chosen, and it is
            // labelled in that language.
            Assert.False(scene.SetLanguageButton.gameObject.activeSelf);

            Press(scene.LanguageField, "rightButton");
            Assert.True(scene.SetLanguageButton.gameObject.activeSelf);
            Assert.Equal("Relancer en Français", scene.LanguageButtonText.Text);
            StartScene.Click(scene.SetLanguageButton);

            Assert.Equal(Language.French, Localization.CurrentLanguage);
            // The language is set at once, and the start scene is rebuilt within 30 frames; after
            // two more frames the new scene's menu is still hidden.
            Assert.True(EngineHost.RunUntil(() => StartScene.Current != scene, 30));
            EngineHost.RunFrames(2);
            Assert.False(StartScene.Current.Menu.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ResetSaveDataTakesFourPressesAndATabChangeStartsTheCountAgain()
        {
            SaveManager.SaveFile.currentScene = "Part3_Cabin";
            StartScene scene = OpenOptions();

            StartScene.Click(scene.ResetSaveButton);
            Assert.Equal("REALLY RESET IT", scene.ResetSaveText.Text);
            StartScene.Click(scene.ResetSaveButton);
            Assert.Equal("ALL OF IT", scene.ResetSaveText.Text);
            StartScene.Click(scene.Tabs[1]);
            StartScene.Click(scene.Tabs[0]);
            // Changing tabs resets the confirmation count, so the label goes back to its first
            // text.
            Assert.Equal("RESET SAVE DATA", scene.ResetSaveText.Text);

            for (int i = 0; i < 3; i++)
            {
                StartScene.Click(scene.ResetSaveButton);
            }
            Assert.Equal("ARE YOU SURE", scene.ResetSaveText.Text);
            // After three presses, and half a second of waiting, the save and the scene are still
            // unchanged; only the fourth press acts.
            EngineHost.RunSeconds(0.5f);
            Assert.Equal("Part3_Cabin", SaveManager.SaveFile.currentScene);
            Assert.Same(scene, StartScene.Current);

            StartScene.Click(scene.ResetSaveButton);
            Assert.True(EngineHost.RunUntil(() => StartScene.Current != scene, 30));
            // The reset sends the save back to the first cabin and clears the started-game flag
            // before the start screen reloads.
            Assert.Equal("Part1_Cabin", SaveManager.SaveFile.currentScene);
            Assert.False(StartScreenController.startedGame);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GammaSliderSetsThePostProcessWeightAndZeroTurnsItOff()
        {
            GammaCamera gamma = Make<GammaCamera>("Gamma", g => Set(g, "volume", g.gameObject.AddComponent<PostProcessVolume>()));
            PostProcessVolume volume = gamma.GetComponent<PostProcessVolume>();
            // The gamma object starts inactive while gamma is off.
            Assert.False(gamma.gameObject.activeSelf);
            StartScene scene = OpenOptions();
            StartScene.Click(scene.Tabs[1]);

            // Clicking the third increment sprite sets gamma to 3 and turns on the volume, giving
            // a weight of 0.5.
            StartScene.Click(Get<System.Collections.Generic.List<AnimatingSprite>>(scene.Gamma, "incrementSprites")[2]);
            Assert.Equal(3, GameOptions.Options.gamma);
            Assert.True(gamma.gameObject.activeSelf);
            Assert.Equal(0.5f, volume.weight, 3);

            for (int i = 0; i < 3; i++)
            {
                Press(scene.Gamma, "minusButton");
            }
            // Three minus presses step from 3 to 0, and at zero the object is deactivated but
            // stays the registered instance.
            Assert.Equal(0, GameOptions.Options.gamma);
            Assert.False(gamma.gameObject.activeSelf);
            Assert.Same(gamma, GammaCamera.instance);
            AssertNoEngineErrors();
        }
    }
}
