using DiskCardGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class VictoryFeastTests : RunTest
    {
        private readonly ITestOutputHelper output;

        public VictoryFeastTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void AWonRunResumesAtTheFeastWhichSavesTheWinAndGoesToTheSanctum()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.FMVClips1);
            RunState.Run.completed = true;
            TableScene.Build();

            bool loaded = TableScene.RunClickingThrough(() => SceneManager.GetActiveScene().name == "Part1_Sanctum", 6000);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            Assert.True(loaded);
            SaveManager.LoadFromFile();
            Assert.True(RunState.Run.completed);
            AssertNoEngineErrors();
        }
    }
}
