using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Xunit;

namespace Tests.Battle
{
    public class AIVariantTests : EngineTest
    {
        /// <summary>
        /// The opponent spawned for an encounter looks its AI up by the encounter's aiId, and that
        /// AI places the first turn's two cards: P03's left to right, the Mycologist's in the outer
        /// slots only.
        /// </summary>
        [Theory]
        [InlineData("GBCP03AI", new[] { 0, 1 })]
        [InlineData("MycologistAI", new[] { 0, 3 })]
        public void TheEncountersAiIdPicksWhereTheOpponentPlacesItsCards(string aiId, int[] expected)
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            BattleScene scene = BattleScene.Build();
            EncounterData encounter = new EncounterData { aiId = aiId };
            encounter.opponentTurnPlan.Add(new List<CardInfo> { CardLoader.GetCardByName("Stoat"), CardLoader.GetCardByName("Wolf") });
            scene.Turns.StartGame(encounter);
            scene.RunUntilMainPhase();

            List<PlayableCard> cards = scene.Turns.Opponent.Queue.Concat(scene.OpponentSlots.Where(s => s.Card != null).Select(s => s.Card)).ToList();
            Assert.Equal(expected, cards.Select(c => (c.Slot != null ? c.Slot : c.QueuedSlot).Index).OrderBy(i => i).ToArray());
            if (aiId == "GBCP03AI")
            {
                Assert.Equal(new[] { "Stoat", "Wolf" }, cards.OrderBy(c => (c.Slot != null ? c.Slot : c.QueuedSlot).Index).Select(c => c.Info.name).ToArray());
            }
            AssertNoEngineErrors();
        }
    }
}
