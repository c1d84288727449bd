/*
 * Checks that getting up from the table while the bonelord puzzle is active ends with the game
 * asking to quit. The constructor starts a post-tutorial run before each test. The scene gets a
 * first-person rig and a screen glitch effect under the UI's effects layer. The test returns to
 * the map, taps Down and waits for the bonelord mask on Leshy's head. The quit request must be
 * absent when the mask appears and present 1.6 seconds later. Engine errors are written to the
 * test output before the last checks.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class BonelordQuitTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public BonelordQuitTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void GettingUpDuringTheBonelordPuzzleShowsTheGlitchLineAndQuits()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.UhOhSpaghettiOh);
            RunState.Run.bonelordPuzzleActive = true;
            TableScene scene = TableScene.Build(s =>
            {
                s.Battle.BuildFirstPersonRig();
                ScreenEffectsLayer effects = Object.FindObjectOfType<UIManager>().GetComponentInChildren<ScreenEffectsLayer>();
                new GameObject("Glitch").AddComponent<ScreenGlitchEffect>().transform.SetParent(effects.transform);
            });
            scene.RunUntilBackOnMap();
            // Thirty frames pass on the map before the key is tapped.
            EngineHost.RunFrames(30);

            Input.TapKey(KeyCode.DownArrow);
            EngineHost.RunUntil(() => scene.Table.Leshy.transform.Find("Head/BonelordMask").gameObject.activeSelf, 600);
            Assert.False(EngineHost.QuitRequested);
            EngineHost.RunSeconds(1.6f);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            Assert.True(EngineHost.QuitRequested);
            AssertNoEngineErrors();
        }
    }
}
