/*
 * Tests for the start scene's camcorder. Each test starts from the start screen, either revisited
 * or freshly loaded, and optionally seeds story events or saved options first. It then drives the
 * scene with simulated keys, button clicks and engine frames or seconds. Finally it checks visible
 * objects, video player state, saved progress and the active scene name. Every test ends by
 * asserting that the engine logged no errors.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The camcorder of the start scene: chapter select, the footage menu and player, its boot screens and the
    /// voice-over subtitles.
    /// </summary>
    public class CameraRigTests : EngineTest
    {
        /// <summary>
        /// Uses activeInHierarchy rather than activeSelf, so a menu counts as shown only when it
        /// and every parent are active.
        /// </summary>
        private static bool Shown(Component c)
        {
            return c.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Chapter select opens only after confirmation. Confirming starts the chosen chapter while
        /// keeping permanently saved story events and achievements.
        /// </summary>
        [Fact]
        public void ChapterSelectAsksFirstThenStartsANewSaveAtThatChapterKeepingPermanentProgress()
        {
            // The first permanently saved event is taken from the list, so the test does not
            // depend on which specific event it is.
            StoryEvent perma = StoryEventsData.PermaSavedStoryEvents[0];
            StoryEventsData.SetEventCompleted(perma);
            StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
            // A one-element achievement list is checked again after the new save starts, so it
            // must survive unchanged.
            SaveManager.SaveFile.unlockedAchievements = new List<Achievement> { (Achievement)1 };
            StartScene scene = StartScreenTests.Revisit();
            // With the tutorial marked complete, the revisited start screen offers the chapter
            // select button.
            Assert.True(scene.ChapterSelectButton.activeSelf);

            Input.TapKey(KeyCode.Escape);
            // Two frames let the key press be read and the menu open.
            EngineHost.RunFrames(2);
            Assert.True(Shown(scene.ChapterSelect));
            // Button index 3 is the chapter that ends up marking Part2Completed and loading
            // Part3_Cabin below.
            scene.ChapterButtons[3].onClick.Invoke();
            GameObject prompt = Get<GameObject>(scene.ChapterSelect, "confirmPrompt");
            Assert.True(prompt.activeSelf);
            scene.ChapterCancel.onClick.Invoke();
            Assert.False(prompt.activeSelf);
            // Cancelling only hides the prompt; no scene load has started.
            Assert.Equal(SceneLoader.StartSceneName, SceneLoader.ActiveSceneName);

            scene.ChapterButtons[3].onClick.Invoke();
            scene.ChapterConfirm.onClick.Invoke();

            Assert.True(StoryEventsData.EventCompleted(perma));
            // Starting at button 3 marks the preceding chapter's completion event in the new save.
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.Part2Completed));
            // xUnit compares the two lists element by element, so the same single achievement must
            // remain.
            Assert.Equal(new List<Achievement> { (Achievement)1 }, SaveManager.SaveFile.unlockedAchievements);
            // Waits up to 300 iterations for the asynchronous load to land on the chapter's cabin
            // scene.
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "Part3_Cabin", 300));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// After the full game is completed, the start screen skips its menu and reopens chapter
        /// select. This time chapter select has no exit button.
        /// </summary>
        [Fact]
        public void AfterTheFinaleTheStartScreenRebootsIntoChapterSelectWithoutAnExit()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.FullGameCompleted);
            // Loaded fresh rather than revisited, so the boot sequence runs from the beginning.
            StartScene scene = StartScene.Load();
            EngineHost.RunSeconds(1f);
            Assert.False(scene.Menu.gameObject.activeSelf);
            // One second in, neither the menu nor chapter select is visible yet.
            Assert.False(Shown(scene.ChapterSelect));

            // Nine seconds in total is enough for the reboot sequence to reach chapter select.
            EngineHost.RunSeconds(8f);
            Assert.True(Shown(scene.ChapterSelect));
            Assert.False(Get<GameObject>(scene.ChapterSelect, "exitButton").activeSelf);
            scene.ChapterButtons[0].onClick.Invoke();

            // Choosing the first chapter clears the finale flag, so the next boot behaves
            // normally.
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.FullGameCompleted));
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "Part1_Cabin", 300));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Runs once per modifier. Each case checks that the modifier plus A alone is not enough
        /// and that S completes the combination.
        /// </summary>
        [Theory]
        [InlineData(KeyCode.LeftShift)]
        [InlineData(KeyCode.LeftControl)]
        public void HiddenChapterSelectKeysOpenItOnTheStartScreen(KeyCode modifier)
        {
            StartScene scene = StartScreenTests.Revisit();
            Input.SetKey(modifier, true);
            Input.SetKey(KeyCode.A, true);
            EngineHost.RunFrames(2);
            Assert.False(Shown(scene.ChapterSelect));

            Input.SetKey(KeyCode.S, true);
            EngineHost.RunFrames(2);
            Assert.True(Shown(scene.ChapterSelect));
            // Opening chapter select this way also hides the interaction cursor.
            Assert.False(scene.Cursor.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void FootageMenuPlaysAClipWithControlsAndCaptionsAndExitsBackToChapterSelect()
        {
            // Footage menu flow: clips button 1 opens the menu, footage button 1 plays a clip, and
            // Backspace and the exit prompt lead back out.
            StartScene scene = StartScreenTests.Revisit();
            scene.Rig.EnterChapterSelect();
            scene.ClipsButtons[1].onClick.Invoke();
            Assert.True(scene.FootageMenu.gameObject.activeSelf);
            // Clips button 1 fills the first footage slot with label "Clip 1.0". The third slot
            // shows "<ERROR>" instead of a clip label.
            Assert.Equal("Clip 1.0", scene.FootageMenu.transform.Find("Footage0").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("<ERROR>", scene.FootageMenu.transform.Find("Footage2").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

            scene.FootageButtons[1].onClick.Invoke();
            EngineHost.RunFrames(2);
            UnityEngine.Video.VideoPlayer player = scene.Footage.VideoPlayer;
            // Footage button 1 plays the clip named "Clip11".
            Assert.Equal("Clip11", player.clip.name);
            Assert.True(player.isPlaying);
            Assert.True(Get<GameObject>(scene.Footage, "controlsParent").activeSelf);
            GameObject captions = Get<GameObject>(scene.Footage, "subtitlesParent");
            Assert.True(captions.activeSelf);
            // Seeking the player to 2 s lets the next frame pick the caption for that time and
            // format the time code as hours:minutes:seconds:frames.
            player.time = 2.0;
            EngineHost.RunFrame();
            Assert.Equal("Line one", Get<TMPro.TextMeshProUGUI>(scene.Footage, "subtitlesText").text);
            Assert.Equal("00:00:02:00", Get<TMPro.TextMeshProUGUI>(scene.Footage, "timeCode").text);

            // Backspace leaves the player and returns to the footage menu rather than to chapter
            // select.
            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunFrames(2);
            Assert.True(scene.FootageMenu.gameObject.activeSelf);
            // The exit prompt is shown and confirmed directly, without clicks.
            scene.FootageMenu.ShowExitPrompt();
            scene.FootageMenu.OnExitConfirmed();
            Assert.True(Shown(scene.ChapterSelect));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Checks the player controls and the caption toggle, which is written to the saved
        /// options.
        /// </summary>
        [Fact]
        public void FootageControlsFastForwardRewindPauseAndTheSavedCaptionOption()
        {
            StartScene scene = StartScreenTests.Revisit();
            // Enters the footage menu at batch 0 and plays its first clip.
            scene.Rig.EnterFootageMenu(0);
            scene.FootageButtons[0].onClick.Invoke();
            EngineHost.RunFrames(2);
            FootageController footage = scene.Footage;
            UnityEngine.Video.VideoPlayer player = footage.VideoPlayer;

            // Fast-forward cycles through speeds: 1 to 4.5, then 8, then back to 1 on the third
            // press.
            footage.OnFastForwardPressed();
            Assert.Equal(4.5f, player.playbackSpeed);
            footage.OnFastForwardPressed();
            Assert.Equal(8f, player.playbackSpeed);
            footage.OnFastForwardPressed();
            Assert.Equal(1f, player.playbackSpeed);

            player.time = 10.0;
            footage.OnRewindPressed();
            // Rewind moves back 2.5 s from 10 s to 7.5 s. The comparison uses 3 decimal places to
            // absorb floating-point error.
            Assert.Equal(7.5, player.time, 3);
            Input.TapKey(KeyCode.Space);
            EngineHost.RunFrame();
            Assert.True(player.isPaused);

            footage.OnCCPressed();
            Assert.False(Get<GameObject>(footage, "subtitlesParent").activeSelf);
            // The caption option is persisted as JSON under the "OptionsData" PlayerPrefs key, and
            // it reads back as off.
            Assert.False(SaveManager.FromJSON<OptionsSaveData>(PlayerPrefs.GetString("OptionsData")).videoSubtitles);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Each boot screen opens the footage menu at its own batch after a fixed delay. The logo
        /// opens batch 0 after 10 s, recharged opens batch 1 after 12 s, and memory card opens
        /// batch 2 after 12 s.
        /// </summary>
        [Theory]
        [InlineData("logo", 10f, 0)]
        [InlineData("recharged", 12f, 1)]
        [InlineData("memorycard", 12f, 2)]
        public void BootScreensOpenTheirFootageBatch(string screen, float seconds, int batch)
        {
            StartScene scene = StartScreenTests.Revisit();
            if (screen == "logo")
            {
                scene.Rig.PlayLogoAnimation();
            }
            else if (screen == "recharged")
            {
                scene.Rig.PlayRechargedAnimation();
            }
            else
            {
                scene.Rig.PlayNewMemoryCardAnimation();
            }
            // All three animations show the same logo screen parent.
            Assert.True(Get<GameObject>(scene.Rig, "logoScreenParent").activeSelf);

            // The footage menu is checked 0.1 s before and 0.1 s after the delay to pin down its
            // timing.
            EngineHost.RunSeconds(seconds - 0.1f);
            Assert.False(scene.FootageMenu.gameObject.activeSelf);
            EngineHost.RunSeconds(0.2f);
            Assert.True(scene.FootageMenu.gameObject.activeSelf);
            // For example, batch 2 gives the first slot the label "Clip 2.0".
            Assert.Equal("Clip " + batch + ".0", scene.FootageMenu.transform.Find("Footage0").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// A clip started by AutoPlayVideo plays in the same footage player but hides the controls
        /// and captions.
        /// </summary>
        [Fact]
        public void AutoPlayedVideoHasNoControlsOrCaptions()
        {
            StartScene scene = StartScreenTests.Revisit();
            AutoPlayVideo autoPlay = Make<AutoPlayVideo>();

            // Takes the first clip of the first batch from the menu's private list, so the clip
            // data matches what the menu would play.
            autoPlay.PlayClip(Get<List<VideoFootageMenu.FootageBatch>>(scene.FootageMenu, "clipsBatches")[0].clipsData[0]);
            EngineHost.RunFrames(2);

            Assert.True(scene.Footage.VideoPlayer.isPlaying);
            Assert.False(Get<GameObject>(scene.Footage, "controlsParent").activeSelf);
            Assert.False(Get<GameObject>(scene.Footage, "subtitlesParent").activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// A voice-over shows its subtitle, plays the requested camera animation and marks its
        /// story event complete. A second call for an already completed event leaves the subtitle
        /// untouched.
        /// </summary>
        [Fact]
        public void VoiceOverPlaysOncePerStoryEventWithSubtitles()
        {
            StartScene scene = StartScreenTests.Revisit();
            VoiceOverPlayer voiceOver = VoiceOverPlayer.Instance;
            GameObject subtitles = Get<GameObject>(voiceOver, "subtitlesParent");

            voiceOver.PlayVoiceOver("Hello", "intro_voice", VoiceOverPlayer.VOCameraAnim.ShortRefocus, StoryEvent.BasicTutorialCompleted);
            Assert.True(subtitles.activeSelf);
            Assert.Equal("Hello", Get<TMPro.TextMeshProUGUI>(voiceOver, "subtitlesText").text);
            // ShortRefocus maps to the rig animator state "refocus_quick".
            Assert.Equal("refocus_quick", scene.RigAnim.CurrentStateName);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted));

            voiceOver.PlayVoiceOver("Again", "intro_voice", VoiceOverPlayer.VOCameraAnim.None, StoryEvent.BasicTutorialCompleted);
            // The subtitle still reads "Hello", showing the second voice-over was skipped because
            // its event was already complete.
            Assert.Equal("Hello", Get<TMPro.TextMeshProUGUI>(voiceOver, "subtitlesText").text);
            AssertNoEngineErrors();
        }
    }
}
