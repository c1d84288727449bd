/*
 * Calls the card choice generators directly with fixed seeds and no scene, to check what each node
 * choice type yields. It covers cost, tribe, deathcard and random choices from the part 1
 * generator, and tech choices from the part 3 generator. The constructor initializes the run, so
 * each test starts from fresh run state. Where the outcome is random, the tests loop over several
 * seeds: a rule must hold for every seed tried or, as for bone costs, turn up for at least one of
 * them.
 */
using System.Collections.Generic;
using DiskCardGame;
using Xunit;

namespace Tests.Run
{
    public class ChoiceGeneratorTests : EngineTest
    {
        private readonly Part1CardChoiceGenerator generator;

        public ChoiceGeneratorTests()
        {
            RunState.Run.Initialize();
            generator = Make<Part1CardChoiceGenerator>();
        }

        private List<CardChoice> Generate(CardChoicesType type, int seed = 5)
        {
            // The seed defaults to 5, so tests that do not vary it still get repeatable output.
            return generator.GenerateChoices(new CardChoicesNodeData { choicesType = type }, seed);
        }

        [Fact]
        public void CostChoicesAreTheThreeBloodCostsUntilBonesAreLearned()
        {
            for (int seed = 0; seed < 5; seed++)
            {
                List<CardChoice> choices = Generate(CardChoicesType.Cost, seed);
                // Before bones are learned, every seed from 0 to 4 must give exactly the blood
                // costs 1, 2 and 3, in that order.
                Assert.Equal("1,2,3", string.Join(",", choices.ConvertAll(c => c.resourceAmount)));
                Assert.All(choices, c => Assert.Equal(ResourceType.Blood, c.resourceType));
            }
            // Once bones are learned, the test asks only for three choices per seed.
            ProgressionData.SetMechanicLearned(MechanicsConcept.Bones);
            bool boneOffered = false;
            for (int seed = 0; seed < 10; seed++)
            {
                List<CardChoice> choices = Generate(CardChoicesType.Cost, seed);
                Assert.Equal(3, choices.Count);
                // The flag is ORed across seeds, so a single seed out of ten offering a bone
                // choice is enough.
                boneOffered |= choices.Exists(c => c.resourceType == ResourceType.Bone);
            }
            Assert.True(boneOffered);
        }

        [Fact]
        public void TribeChoicesKeepTheRegionsDominantTribeAndAreDistinct()
        {
            for (int seed = 0; seed < 5; seed++)
            {
                List<Tribe> tribes = Generate(CardChoicesType.Tribe, seed).ConvertAll(c => c.tribe);
                // A set of size 3 proves the three tribes differ.
                Assert.Equal(3, new HashSet<Tribe>(tribes).Count);
                // The first dominant tribe of the current region must be among the choices for
                // every seed.
                Assert.Contains(RunState.CurrentMapRegion.dominantTribes[0], tribes);
            }
        }

        [Fact]
        public void DeathcardChoicesOfferSavedDeathcardsElseOneFourFourStandIn()
        {
            List<CardChoice> choices = Generate(CardChoicesType.Deathcard);
            Assert.Equal(3, choices.Count);
            // Distinctness is checked by displayed name, since deathcards are told apart by their
            // replaced names.
            Assert.Equal(3, new HashSet<string>(choices.ConvertAll(c => c.CardInfo.DisplayedNameEnglish)).Count);
            Assert.All(choices, c => Assert.True(c.isDeathcardChoice));

            // With the save file's deathcard list emptied, the generator falls back to a single
            // 4/4 card.
            SaveManager.SaveFile.deathCardMods.Clear();
            CardChoice only = Assert.Single(Generate(CardChoicesType.Deathcard));
            Assert.Equal("Jordan Sleeve", only.CardInfo.DisplayedNameEnglish);
            Assert.Equal(4, only.CardInfo.Attack);
            Assert.Equal(4, only.CardInfo.Health);
        }

        [Fact]
        public void DirectChoicesAreThreeDifferentCardsAndTheNewestDeathcardIsGuaranteedOnce()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.DeathCardCreation);
            // The newest deathcard is the last entry in deathCardMods; the test expects it among
            // the random choices after deathcard creation has been learned.
            string newest = SaveManager.SaveFile.deathCardMods[SaveManager.SaveFile.deathCardMods.Count - 1].nameReplacement;

            List<CardChoice> first = Generate(CardChoicesType.Random);

            Assert.Equal(3, new HashSet<string>(first.ConvertAll(c => c.CardInfo.DisplayedNameEnglish)).Count);
            Assert.Contains(first, c => c.CardInfo.DisplayedNameEnglish == newest);
            // Offering that deathcard is also expected to mark deathcard selection as learned.
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardSelection));
        }

        [Fact]
        public void SameSeedGivesTheSameCards()
        {
            // Names sorts the list, so the two calls must give the same set of cards, though not
            // necessarily in the same order.
            Assert.Equal(Names(Generate(CardChoicesType.Random, 42)), Names(Generate(CardChoicesType.Random, 42)));
        }

        private static string Names(List<CardChoice> choices)
        {
            List<string> names = choices.ConvertAll(c => c.CardInfo.name);
            names.Sort();
            return string.Join(",", names);
        }
    
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Part3ChoicesAreThreeDifferentTechCardsGemifiedWhenTheNodeSaysSo(bool gemify)
        {
            Part3CardChoiceGenerator part3 = Make<Part3CardChoiceGenerator>();

            List<CardChoice> choices = part3.GenerateChoices(new CardChoicesNodeData { gemifyChoices = gemify }, 7);

            Assert.Equal(3, new HashSet<string>(choices.ConvertAll(c => c.CardInfo.name)).Count);
            Assert.All(choices, c => Assert.Equal(CardTemple.Tech, c.CardInfo.temple));
            // Each choice carries a gemify mod exactly when the node data asks for it, and none
            // otherwise.
            Assert.All(choices, c => Assert.Equal(gemify, c.CardInfo.Mods.Exists(m => m.gemify)));
        }
    }
}
