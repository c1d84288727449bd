/*
 * Tests card-data helpers without a scene. They cover the unlock filter for choice pools, seeded
 * distinct picks from a pool, random stat mods within a power budget, bounty hunter insertion into
 * a turn plan, and saving then reloading the deck. Progression and save state are set through
 * ProgressionData, Part3SaveData and RunState before each call. The assertions read both the
 * returned values and the state the call changed.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class CardDataTests : EngineTest
    {
        [Theory]
        [InlineData("WolfCub", null, false)]
        [InlineData("WolfCub", "Evolve", true)]
        [InlineData("Coyote", null, false)]
        [InlineData("Coyote", "Bones", true)]
        public void ChoicePoolHoldsOnlyCardsTheProgressionTreeUnlocks(string card, string learned, bool offered)
        {
            // The learned string selects which unlock to apply. A null value leaves progression
            // untouched, so the card is expected to be missing from the pool.
            if (learned == "Evolve")
            {
                ProgressionData.SetAbilityLearned(Ability.Evolve);
            }
            else if (learned == "Bones")
            {
                ProgressionData.SetMechanicLearned(MechanicsConcept.Bones);
            }

            List<CardInfo> pool = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature);

            Assert.Equal(offered, pool.Exists(x => x.name == card));
            // Stoat is expected in every case, so the pool is never empty whatever was learned.
            Assert.Contains(pool, x => x.name == "Stoat");
        }

        [Theory]
        [InlineData("Stoat", 0, Ability.Flying)]
        [InlineData("Bee", 0, Ability.Sharp)]
        public void SeededPicksAreDistinctAndGetFlyingOrSharpWhileFewSigilsAreLearned(string card, int seed, Ability forced)
        {
            List<CardInfo> pool = new List<CardInfo> { CardLoader.GetCardByName(card) };
            // The pool holds one card but three picks are asked for. Only one pick comes back, and
            // the pool is left empty, so picks are taken out of the list passed in.
            List<CardInfo> picks = CardLoader.GetDistinctCardsFromPool(seed, 3, pool, true);

            CardInfo pick = Assert.Single(picks);
            Assert.Empty(pool);
            Assert.Equal(forced, pick.Mods[0].abilities[0]);
            // This checks that the forced sigil did not end up on the card returned by a fresh
            // lookup by name.
            Assert.False(CardLoader.GetCardByName(card).Mods.Count > 0);
        }

        [Fact]
        public void SameSeedGivesTheSameDistinctPicks()
        {
            List<CardInfo> all = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature);
            // Each call gets its own copy of the list because picking removes cards from the pool
            // it is given.
            List<string> first = CardLoader.GetDistinctCardsFromPool(42, 3, new List<CardInfo>(all)).ConvertAll(x => x.name);
            List<string> second = CardLoader.GetDistinctCardsFromPool(42, 3, new List<CardInfo>(all)).ConvertAll(x => x.name);

            Assert.Equal(first, second);
            // All three picks must have different names.
            Assert.Equal(3, new HashSet<string>(first).Count);
        }

        [Fact]
        public void RandomStatModSpendsTheBudgetOnSigilsThenTwoPointsPerAttack()
        {
            // Each of 30 seeds is set through Random.InitState, so a failure can be repeated with
            // the same seed.
            for (int seed = 0; seed < 30; seed++)
            {
                Random.InitState(seed);
                // Only abilities with a power level from 1 to 3 are offered to the generator.
                List<AbilityInfo> abilities = ScriptableObjectLoader<AbilityInfo>.AllData.FindAll(x => x.powerLevel > 0 && x.powerLevel <= 3);
                CardModificationInfo mod = CardInfoGenerator.CreateRandomizedAbilitiesStatsMod(abilities, 10);

                // The budget is 10, and the resulting mod must land at a power level of 9 or 10.
                Assert.InRange(mod.GetPowerLevel(), 9, 10);
                // The generated mod must give at least one attack and two health.
                Assert.True(mod.attackAdjustment >= 1 && mod.healthAdjustment >= 2);
            }
        }

        [Theory]
        [InlineData(3, true)]
        [InlineData(0, false)]
        public void BountyHunterReplacesAWeakCardOnTurnThreeToFive(int battlesSinceHunter, bool hunterAdded)
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.Part3Bounty);
            Part3SaveData.Data.bounty = 50;
            // A value of 3 battles since the last hunter lets a hunter be added. A value of 0 does
            // not, and the counter then rises to 1.
            Part3SaveData.Data.battlesSinceBountyHunter = battlesSinceHunter;
            List<List<CardInfo>> plan = new List<List<CardInfo>>();
            for (int i = 0; i < 6; i++)
            {
                plan.Add(new List<CardInfo> { CardLoader.GetCardByName("Stoat") });
            }

            BountyHunterGenerator.TryAddBountyHunterToTurnPlan(plan);

            // The turn index is zero-based, so a range of 2 to 4 matches turns three to five in
            // the test name.
            int turn = plan.FindIndex(t => t.Exists(c => c.name == "!BOUNTYHUNTER_BASE"));
            Assert.Equal(hunterAdded, turn >= 0);
            if (hunterAdded)
            {
                Assert.InRange(turn, 2, 4);
                CardModificationInfo mod = Assert.Single(Part3SaveData.Data.bountyHunterMods);
                Assert.Equal(2, mod.nameReplacement.Split(' ').Length);
                // Attack counts double against the stat limit. With a bounty of 50 and the hunter
                // on turn 2, the upper bound is 50 / 10 + 2 + 4 = 11.
                Assert.InRange(mod.attackAdjustment * 2 + mod.healthAdjustment, 1, 50 / 10 + turn + 4);
                // Adding a hunter resets the battle counter.
                Assert.Equal(0, Part3SaveData.Data.battlesSinceBountyHunter);
            }
            else
            {
                Assert.Equal(1, Part3SaveData.Data.battlesSinceBountyHunter);
            }
        }
    
        [Fact]
        public void DeckIsSavedAsCardNamesWithEachCardsMods()
        {
            BattleScene.FillDeck(RunState.Run.playerDeck, "Stoat", "Wolf");
            // The mod is applied through the deck to the second card only. After reloading, the
            // test checks for 5 attack and 3 health on the Wolf and no mods on the Stoat.
            RunState.Run.playerDeck.ModifyCard(RunState.Run.playerDeck.Cards[1], new CardModificationInfo(2, 1));
            SaveManager.SaveToFile(false);

            SaveManager.LoadFromFile();

            List<CardInfo> cards = RunState.Run.playerDeck.Cards;
            Assert.Equal(new[] { "Stoat", "Wolf" }, cards.ConvertAll(c => c.name).ToArray());
            Assert.Equal(5, cards[1].Attack);
            Assert.Equal(3, cards[1].Health);
            Assert.Empty(cards[0].Mods);
        }
    }
}
