/*
 * Checks that recording a learned mechanic or ability through ProgressionData changes what
 * ConceptProgressionTree and CardLoader report. Each test first asserts the "not yet" state, then
 * learns one thing and asserts again, so a pass shows the change comes from that step.
 */
using System.Collections.Generic;
using DiskCardGame;
using Xunit;

namespace Tests.Run
{
    public class ProgressionTreeTests : EngineTest
    {
        [Theory]
        [InlineData(MechanicsConcept.BuyingPelts, MechanicsConcept.DeathCardCreation)]
        [InlineData(MechanicsConcept.TradingPelts, MechanicsConcept.DeathCardCreation)]
        [InlineData(MechanicsConcept.BuildingTotems, MechanicsConcept.OpponentTotems)]
        [InlineData(MechanicsConcept.CardMerging, MechanicsConcept.CardChoice)]
        public void MechanicUnlocksOnceItsPrerequisiteIsLearned(MechanicsConcept mechanic, MechanicsConcept prerequisite)
        {
            // This precondition makes sure the later true result comes from learning the
            // prerequisite, not from a mechanic that was already unlocked.
            Assert.False(ConceptProgressionTree.Tree.MechanicUnlocked(mechanic));

            ProgressionData.SetMechanicLearned(prerequisite);

            Assert.True(ConceptProgressionTree.Tree.MechanicUnlocked(mechanic));
        }

        [Fact]
        public void ChainedPrerequisiteNeedsEveryLinkLearned()
        {
            // The theory rows show BuildingTotems is itself unlocked by OpponentTotems. Learning
            // BuildingTotems alone therefore still leaves DeckTrial locked until OpponentTotems is
            // learned too.
            ProgressionData.SetMechanicLearned(MechanicsConcept.BuildingTotems);
            Assert.False(ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.DeckTrial));

            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentTotems);
            Assert.True(ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.DeckTrial));
        }

        [Fact]
        public void ChoiceCardsWithEvolveOrDeathtouchJoinThePoolOnceEvolveIsLearned()
        {
            List<CardInfo> before = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature);
            Assert.Contains(before, c => c.name == "Stoat");
            // Per the test name, these cards carry Evolve or Deathtouch. Bat is checked absent
            // only here; after Evolve is learned, only WolfCub and Adder are required.
            Assert.DoesNotContain(before, c => c.name == "WolfCub" || c.name == "Adder" || c.name == "Bat");

            ProgressionData.SetAbilityLearned(Ability.Evolve);

            List<CardInfo> after = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature);
            Assert.Contains(after, c => c.name == "WolfCub");
            Assert.Contains(after, c => c.name == "Adder");
        }
    }
}
