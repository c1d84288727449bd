/*
 * Tests for the demo-build screens. Each one builds its component with Make and sets private
 * fields with Set. For the demo start screen and the end screen, the component is placed on top of
 * a revisited start scene. Time is driven with RunSeconds and input with taps and mouse moves, and
 * the scene name, save data and quit flag are checked afterwards.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The demo builds' screens: the idle camera, the demo start screen and the store demo's end screen.
    /// </summary>
    public class UiDemoTests : EngineTest
    {
        [Fact]
        public void IdleCameraDriftsUntilAKeyReturnsToTheDemoStart()
        {
            // The mouse threshold is 5. After five idle seconds the camera's x has moved above 0.
            DemoIdleCamera cam = Make<DemoIdleCamera>("IdleCamera", c => Set(c, "mouseDeltaThreshold", 5f));
            EngineHost.RunSeconds(5f);
            Assert.True(cam.transform.position.x > 0f);
            // A mouse move to (2, 2) leaves the active scene unchanged. The key tap that follows
            // is what loads Demo_Start.
            Input.SetMousePosition(new Vector3(2f, 2f, 0f));
            EngineHost.RunFrames(2);
            Assert.NotEqual("Demo_Start", SceneLoader.ActiveSceneName);

            Input.TapKey(KeyCode.A);
            EngineHost.RunFrames(2);

            Assert.Equal("Demo_Start", SceneLoader.ActiveSceneName);
            AssertNoEngineErrors();
        }

        [Fact]
        public void DemoStartBeginsFromAFreshSaveAndGoesIdleWhenLeftAlone()
        {
            // The save scene and dialogue speed are changed before the controller starts. After
            // one frame the save is back at Part1_Cabin, and the options stored in PlayerPrefs
            // carry a dialogue speed of 4.
            SaveManager.SaveFile.currentScene = "Part3_Cabin";
            GameOptions.Options.dialogueSpeed = 0;
            StartScene scene = StartScreenTests.Revisit();
            Make<DemoStartScreenController>("DemoStart", d =>
            {
                Set(d, "menuController", scene.Menu);
                Set(d, "fade", d.gameObject.AddComponent<Animator>());
                Set(d, "timeoutDuration", 10f);
            });
            EngineHost.RunFrame();
            Assert.Equal("Part1_Cabin", SaveManager.SaveFile.currentScene);
            Assert.Equal(4, SaveManager.FromJSON<OptionsSaveData>(PlayerPrefs.GetString("OptionsData")).dialogueSpeed);
            Assert.True(ScriptDefines.BITSUMMIT_DEMO);

            // The timeout is 10 seconds. Eight seconds, a key tap, then eight more (16 in all)
            // still leave the start scene active, so the tap restarted the timer. Three more
            // seconds, 11 after the tap, reach Demo_Idle.
            EngineHost.RunSeconds(8f);
            Input.TapKey(KeyCode.A);
            EngineHost.RunSeconds(8f);
            Assert.Equal(SceneLoader.StartSceneName, SceneLoader.ActiveSceneName);
            EngineHost.RunSeconds(3f);

            Assert.Equal("Demo_Idle", SceneLoader.ActiveSceneName);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ChoosingACardStopsTheDemoIdleTimeout()
        {
            StartScene scene = StartScreenTests.Revisit();
            Animator fade = null;
            Make<DemoStartScreenController>("DemoStart", d =>
            {
                Set(d, "menuController", scene.Menu);
                Set(d, "fade", fade = d.gameObject.AddComponent<Animator>());
                Set(d, "timeoutDuration", 10f);
            });
            EngineHost.RunFrame();

            // After a card is clicked, 12 seconds pass (beyond the 10-second timeout). The scene
            // stays put and the fade animator sits in "fade_in".
            StartScene.Click(scene.Cards[2]);
            EngineHost.RunSeconds(12f);

            Assert.Equal("fade_in", fade.CurrentStateName);
            Assert.Equal(SceneLoader.StartSceneName, SceneLoader.ActiveSceneName);
            AssertNoEngineErrors();
        }

        [Fact]
        public void DemoEndScreenPlaysTheTrailerThenQuits()
        {
            StartScene scene = StartScreenTests.Revisit();
            // The trailer is the first clip of the first batch in the footage menu's clipsBatches.
            VideoClipData trailer = Get<List<VideoFootageMenu.FootageBatch>>(scene.FootageMenu, "clipsBatches")[0].clipsData[0];
            Make<SteamDemoEndScreen>("DemoEnd", d => Set(d, "trailerClip", trailer));
            EngineHost.RunFrames(3);
            UnityEngine.Video.VideoPlayer player = scene.Footage.VideoPlayer;
            Assert.True(player.isPlaying);
            // While the trailer plays, the footage controls stay hidden and no quit has been
            // requested yet.
            Assert.False(Get<GameObject>(scene.Footage, "controlsParent").activeSelf);
            Assert.False(EngineHost.QuitRequested);

            // Reaching the loop point stands for the trailer ending. Two frames later a quit is
            // requested.
            player.ReachLoopPoint();
            EngineHost.RunFrames(2);

            Assert.True(EngineHost.QuitRequested);
            AssertNoEngineErrors();
        }
    }
}
