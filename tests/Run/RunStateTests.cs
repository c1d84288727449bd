/*
 * Checks what RunState.Run.Initialize sets from story flags and how the random seed is derived.
 * The theory rows trace three story stages to lives, starting deck and items; skull teeth are only
 * range-checked.
 */
using System.Collections.Generic;
using DiskCardGame;
using Xunit;

namespace Tests.Run
{
    public class RunStateTests : EngineTest
    {
        [Theory]
        [InlineData(false, false, 2, "Stoat_Talking,Wolf,Wolf,Snapper", "")]
        [InlineData(true, false, 2, "Stoat,Wolf,Wolf,Snapper", "SquirrelBottle,Pliers")]
        [InlineData(true, true, 3, "Stoat,Wolf,Wolf,Snapper", "SquirrelBottle,Pliers")]
        public void NewRunSetsLivesDeckAndItemsFromTheStory(bool tutorialDone, bool candleArm, int lives, string deck, string items)
        {
            if (tutorialDone)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.TutorialRunCompleted);
            }
            if (candleArm)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.CandleArmFound);
            }

            RunState.Run.Initialize();

            Assert.Equal(lives, RunState.Run.playerLives);
            Assert.Equal(lives, RunState.Run.maxPlayerLives);
            Assert.Equal(deck, string.Join(",", RunState.DeckList.ConvertAll(c => c.name)));
            Assert.Equal(items, string.Join(",", RunState.Run.consumables));
            Assert.InRange(RunState.Run.skullTeeth, 1, 5);
        }

        [Fact]
        public void SeedIsTheNodePlusAHundredATier()
        {
            RunState.Run.Initialize();
            RunState.Run.NextRegion();
            RunState.Run.currentNodeId = 7;

            // NextRegion moves to tier 1, so the seed is 1 × 100 + 7 = 107.
            Assert.Equal(107, RunState.RandomSeed);
        }
    }
}
