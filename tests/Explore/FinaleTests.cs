using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class FinaleTests : RunTest
    {
        public override void Dispose()
        {
            ScriptDefines.STEAM_DEMO = false;
            base.Dispose();
        }

        /// <summary>
        /// The cabin of a run whose Leshy battle is pending: the finale sequencer joins the flow.
        /// </summary>
        private static Cabin FinaleCabin()
        {
            Cabin c = Cabin.Build(b => b.Room.HangingLight.gameObject.AddComponent<FlickerLight>());
            RunState.Run.leshyBossBattle = true;
            EngineHost.RunFrame();
            return c;
        }

        [Fact]
        public void TheFinaleCabinStartsDarkInFirstPersonRelightsOneLampAndTheTableLeadsToLeshy()
        {
            Cabin c = FinaleCabin();
            Assert.IsType<FinaleGameFlowSequencer>(c.Scene.Flow.SpecialSequencer);
            Assert.Equal(GameState.FirstPerson3D, c.Scene.Flow.CurrentGameState);
            Assert.True(c.Player.MoveLocked && c.Player.LookLocked);
            EngineHost.RunSeconds(3f);
            Assert.False(c.Room.HandLight.gameObject.activeSelf || c.Room.HangingLight.gameObject.activeSelf || CandleHolder.Instance.gameObject.activeSelf);
            Assert.False(c.Room.PuzzleWardrobe.activeSelf || c.Room.CandlesPuzzle.activeSelf);
            TableScene.RunClickingThrough(() => !c.Player.MoveLocked);
            Assert.True(c.Room.HangingLight.gameObject.activeSelf && CandleHolder.Instance.gameObject.activeSelf);
            Assert.Equal(new Vector3(0f, 10f, 0.7f), c.Room.HangingLight.transform.position);
            Assert.Equal("candle_light", c.Room.HangingLightFlame.CurrentStateName);

            c.ReturnToTable();
            Assert.True(EngineHost.RunUntil(() => c.Scene.Flow.CurrentGameState == GameState.CardBattle, 600));
            Assert.Equal(Opponent.Type.LeshyBoss, TurnManager.Instance.Opponent.OpponentType);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheLastCandleOfTheFinaleMarksTheNextTutorialRunDone()
        {
            Cabin c = FinaleCabin();
            StoryEventsData.EraseEvent(StoryEvent.TutorialRun3Completed);
            RunState.Run.playerLives = 0;
            c.Scene.Battle.Run(c.Scene.Flow.SpecialSequencer.CandleBlownOut());
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.TutorialRun3Completed));
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.AdvancedCards));
        }

        [Fact]
        public void TheDemoTauntsThreeTimesScreamsAndQuitsInsteadOfTheFinale()
        {
            ScriptDefines.STEAM_DEMO = true;
            FinaleCabin();
            Assert.True(TableScene.RunClickingThrough(() => Cabin.Line.Contains("SPOILERS"), 600));
            Assert.True(TableScene.RunClickingThrough(() => EngineHost.QuitRequested, 1200));
            Assert.False(ExplorableAreaManager.Instance.HangingLight.gameObject.activeSelf);
            AssertNoEngineErrors();
        }
    }
}
