/*
 * Exercises the map's deck review through two paths: the run intro, which lays out the deck before
 * the map, and the player looking up from the map. Both tests start a post-tutorial run in the
 * constructor, build the table and drive it with key taps and frame counts, then check the view,
 * the laid-out cards and the map's z position.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class RunIntroTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public RunIntroTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void ANewRunAfterTheAnglerGivesTheFishHookShowsTheDeckThenTheMap()
        {
            // With the Angler beaten and the intro not yet done, the intro is expected to give the
            // fish hook and mark it unlocked.
            StoryEventsData.SetEventCompleted(StoryEvent.AnglerDefeated);
            RunState.Run.runIntroCompleted = false;
            TableScene scene = TableScene.Build();
            // The wait ends only once the deck review view is current and every deck card has a
            // selectable card in the array.
            TableScene.RunClickingThrough(() => ViewManager.Instance.CurrentView == View.MapDeckReview && scene.DeckReviewArray.GetComponentsInChildren<SelectableCard>().Length == RunState.DeckList.Count);

            Assert.Contains("FishHook", RunState.Run.consumables);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.FishHookUnlocked));
            // The intro is not marked done while the deck is on display. Only after Down returns
            // to the map does runIntroCompleted become true.
            Assert.False(RunState.Run.runIntroCompleted);

            EngineHost.RunFrames(30);
            Input.TapKey(KeyCode.DownArrow);
            Assert.True(scene.RunUntilBackOnMap());
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());
            Assert.True(RunState.Run.runIntroCompleted);
            AssertNoEngineErrors();
        }

        [Fact]
        public void LookingUpTwiceFromTheMapLaysOutTheDeckAndDownPutsItAway()
        {
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            EngineHost.RunFrames(30);

            // Two Up taps, 30 frames apart, reach the deck review.
            Input.TapKey(KeyCode.UpArrow);
            EngineHost.RunFrames(30);
            Input.TapKey(KeyCode.UpArrow);
            EngineHost.RunUntil(() => scene.DeckReviewArray.GetComponentsInChildren<SelectableCard>().Length == RunState.DeckList.Count, 300);
            Assert.Equal(View.MapDeckReview, ViewManager.Instance.CurrentView);
            // In deck review the map sits at z -6.75, checked to two decimal places. After Down it
            // returns to its DefaultPosition z.
            Assert.Equal(-6.75f, scene.Map.transform.position.z, 2);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.DeckReview));

            EngineHost.RunFrames(30);
            Input.TapKey(KeyCode.DownArrow);
            EngineHost.RunFrames(120);
            Assert.Empty(scene.DeckReviewArray.GetComponentsInChildren<SelectableCard>());
            Assert.Equal(scene.Map.DefaultPosition.z, scene.Map.transform.position.z, 2);
            AssertNoEngineErrors();
        }
    }
}
