/*
 * Checks that a won run, once the table scene is built, goes through the victory feast, saves the
 * win and loads the Part1_Sanctum scene. The first test marks the FMVClips1 story event done, so
 * the feast goes straight to the sanctum. The second leaves that event open, so the fallen
 * camera's footage plays on a VideoCameraRig first. Once the footage menu is left, the event is
 * recorded.
 */
using DiskCardGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class VictoryFeastTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public VictoryFeastTests(ITestOutputHelper output)
        {
            this.output = output;
            // xUnit makes a new instance for each test, so each test starts from its own
            // post-tutorial run.
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void AWonRunResumesAtTheFeastWhichSavesTheWinAndGoesToTheSanctum()
        {
            // With FMVClips1 already done, the feast has no footage to show and clicking through
            // reaches the sanctum.
            StoryEventsData.SetEventCompleted(StoryEvent.FMVClips1);
            RunState.Run.completed = true;
            TableScene.Build();

            bool loaded = TableScene.RunClickingThrough(() => SceneManager.GetActiveScene().name == "Part1_Sanctum", 6000);
            // Engine errors are written to the test output before the asserts, so a failed load
            // shows its cause.
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            Assert.True(loaded);
            // Reloading from the file shows that the completed flag was saved, not only held in
            // memory.
            SaveManager.LoadFromFile();
            Assert.True(RunState.Run.completed);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheFirstWonRunShowsTheFallenCamerasFootageBeforeTheFeastEnds()
        {
            RunState.Run.completed = true;
            VideoCameraRig rig = null;
            TableScene.Build(s =>
            {
                // FMVClips1 is left open here, so the feast plays this five second clip.
                Set(s.Feast, "cameraFallingVideoClip", new VideoClipData { clip = new UnityEngine.Video.VideoClip { length = 5.0 } });
                rig = Object.FindObjectOfType<VideoCameraRig>();
                // The camera's screen parts (battery, footage player and menu), as its prefab holds them.
                Tests.Pixel.SceneWiring.Wire(rig);
                Set(rig.FootageController, "videoRenderTexture", new RenderTexture(320, 240, 0));
                Tests.Pixel.SceneWiring.Wire(Get<VideoFootageMenu>(rig, "footageMenu"));
            });
            Assert.True(TableScene.RunClickingThrough(() => rig.ViewingFootage, 6000));
            // Ending the clip at its loop point lets the sequence go on without playing the full
            // length.
            rig.FootageController.VideoPlayer.ReachLoopPoint();
            // After the clip and the camera's logo, the footage menu is left through its prompt.
            Assert.True(EngineHost.RunUntil(() => !rig.ViewingFootage, 600) && EngineHost.RunUntil(() => rig.ViewingFootage, 1200));
            // The exit is confirmed directly on the menu, and a second passes before the event is
            // checked.
            Get<VideoFootageMenu>(rig, "footageMenu").OnExitConfirmed();
            EngineHost.RunSeconds(1f);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.FMVClips1));

            Assert.True(TableScene.RunClickingThrough(() => SceneManager.GetActiveScene().name == "Part1_Sanctum", 6000));
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());
            AssertNoEngineErrors();
        }
    }
}
