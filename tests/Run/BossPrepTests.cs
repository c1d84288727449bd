/*
 * Checks which encounter blueprint the encounter builder picks for a battle node, given the node's
 * row and whether a story condition set on the region holds.
 */
using DiskCardGame;
using Xunit;

namespace Tests.Run
{
    public class BossPrepTests : EngineTest
    {
        /// <summary>
        /// No shipped region names a boss-prep encounter, so the region is given one here (a later
        /// tier's encounter) with its story condition.
        /// </summary>
        [Theory]
        [InlineData(8, false, false)]
        [InlineData(9, false, true)]
        [InlineData(12, true, false)]
        public void BattlesInTheLastFourRowsMeetTheRegionsBossPrepEncounterWhileItsConditionHolds(int gridY, bool eventDone, bool prep)
        {
            RegionData region = RunState.CurrentMapRegion;
            RunState.Run.map = MapGenerator.GenerateMap(region, 3, 13);
            region.bossPrepEncounter = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/Tier3_Encounter");
            // With metIfEventCompleted false, the condition holds only while FigurineFetched is
            // not completed, so the gridY 12 case, with the event done, falls back to the region's
            // first encounter.
            region.bossPrepCondition = new StoryEventCondition { storyEvent = StoryEvent.FigurineFetched, metIfEventCompleted = false };
            if (eventDone)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.FigurineFetched);
            }

            EncounterData encounter = EncounterBuilder.Build(new CardBattleNodeData { gridY = gridY });

            // Row 8 still gets encounters[0] while the condition holds, so row 9 is the first row
            // here that meets the prep encounter.
            Assert.Equal(prep ? region.bossPrepEncounter : region.encounters[0], encounter.Blueprint);
        }
    }
}
