/*
 * Checks that the second tutorial run is recorded as done when a lost battle puts out the run's
 * last candle. The setup puts the game in the Tutorial2 phase, completes two earlier story events,
 * skips the run intro and leaves one life. Once the map has unrolled and the flow is idle, it
 * expects the Tutorial2 sequencer. It then starts a Tier 0 encounter and runs a damage sequence,
 * expecting zero lives, the TutorialRun2Completed event and the AdvancedCards mechanic learned.
 */
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using Xunit;

namespace Tests.Bosses
{
    public class TutorialRunTests : EngineTest
    {
        [Fact]
        public void TheSecondTutorialRunIsDoneWhenItsLastCandleGoesOut()
        {
            GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.Tutorial2);
            StoryEventsData.SetEventCompleted(StoryEvent.BonesTutorialCompleted, false, false);
            StoryEventsData.SetEventCompleted(StoryEvent.FigurineFetched, false, false);
            RunState.Run.runIntroCompleted = true;
            // With a single life left, the one lost battle below takes the run to the 0 lives
            // asserted at the end.
            RunState.Run.playerLives = 1;
            TableScene table = TableScene.Build();
            // Waits until the map is fully unrolled and the flow is not mid-transition, so the
            // sequencer check sees a settled table.
            BossTable.Until(() => table.Map.FullyUnrolled && !table.Flow.Transitioning);
            Assert.IsType<Tutorial2GameFlowSequencer>(table.Flow.SpecialSequencer);

            CardBattleNodeData node = new CardBattleNodeData();
            node.blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/Tier0_Encounter");
            table.StartNode(node);
            BossTable.Until(() => table.Battle.PlayerCanAct);
            // The true flag here, against false in the tutorial battle test where the player wins,
            // goes with the run losing its last life.
            table.Battle.Run(Singleton<LifeManager>.Instance.ShowDamageSequence(5, 5, true));
            BossTable.Until(() => StoryEventsData.EventCompleted(StoryEvent.TutorialRun2Completed), 3000);

            Assert.Equal(0, RunState.Run.playerLives);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.AdvancedCards));
            AssertNoEngineErrors();
        }
    }
}
