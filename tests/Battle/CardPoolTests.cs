/*
 * Tests two generators that decide which cards are offered. The first is the rare choice
 * generator's filtering of MantisGod. The second is the Part 3 opponent turn plan, which reuses a
 * saved bounty hunter. State is set on the shared card data, RunState, ProgressionData and
 * Part3SaveData before the generator runs. The first test changes the MantisGod data object
 * itself, making it either one-per-deck or a card with two sigils.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class CardPoolTests : EngineTest
    {
        [Theory]
        [InlineData(true, false, false)]
        [InlineData(false, false, false)]
        [InlineData(false, true, true)]
        public void RareOffersSkipAOnePerDeckCardInTheDeckAndMultiSigilCardsUntilAdvancedCards(bool onePerDeckInDeck, bool advancedLearned, bool offered)
        {
            CardInfo mantis = ScriptableObjectLoader<CardInfo>.AllData.Find(c => c.name == "MantisGod");
            if (onePerDeckInDeck)
            {
                // A one-per-deck card that is already in the deck must never be offered.
                mantis.onePerDeck = true;
                BattleScene.FillDeck(RunState.Run.playerDeck, "MantisGod");
            }
            else
            {
                // With two sigils, MantisGod is offered only once AdvancedCards has been learned.
                Set(mantis, "abilities", new List<Ability> { Ability.TriStrike, Ability.Sharp });
            }
            if (advancedLearned)
            {
                ProgressionData.SetMechanicLearned(MechanicsConcept.AdvancedCards);
            }
            Part1RareChoiceGenerator generator = Make<Part1RareChoiceGenerator>();

            bool seen = false;
            // Each of ten seeds must produce exactly three choices. The seen flag records whether
            // any of them offered MantisGod.
            for (int seed = 0; seed < 10; seed++)
            {
                List<CardChoice> choices = generator.GenerateChoices(seed);
                Assert.Equal(3, choices.Count);
                seen |= choices.Exists(c => c.CardInfo.name == "MantisGod");
            }

            Assert.Equal(offered, seen);
        }

        [Fact]
        public void ASavedHunterOfTheTierIsReusedOnItsOwnTurnWhenTheSeededRollPasses()
        {
            // Four Automatons make up the Part 3 deck, and rigged draws are cleared.
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            ProgressionData.SetMechanicLearned(MechanicsConcept.Part3Bounty);
            Part3SaveData.Data.bounty = 45;
            Part3SaveData.Data.battlesSinceBountyHunter = 3;
            CardModificationInfo saved = new CardModificationInfo(2, 2) { nameReplacement = "Gear Zap", energyCostAdjustment = 1 };
            saved.bountyHunterInfo = new BountyHunterInfo { tier = 1 };
            Part3SaveData.Data.bountyHunterMods.Add(saved);
            BattleScene scene = BattleScene.BuildScene("Part3_Cabin");
            // One saved hunter gives a 0.33 reuse chance; seed 3 rolls 0.83 (< 3 x 0.4) and then 0.24.
            SaveManager.SaveFile.randomSeed = 3;
            EncounterData encounter = new EncounterData();
            encounter.opponentTurnPlan.Add(new List<CardInfo>());
            // The turn plan has an empty first turn and LeapBot on the second, which is the turn
            // where the saved hunter is expected to take LeapBot's place.
            encounter.opponentTurnPlan.Add(new List<CardInfo> { CardLoader.GetCardByName("LeapBot") });
            scene.Turns.StartGame(encounter);
            scene.RunUntilMainPhase();

            scene.RingBell();
            // Ringing the bell ends the player's turn. The test then waits up to 3000 frames for
            // dialogue text to appear.
            Assert.True(scene.RunUntil(() => scene.Text.Displaying, 3000));
            PlayableCard hunter = scene.Turns.Opponent.Queue.Find(c => c.Info.name == "!BOUNTYHUNTER_BASE");
            Assert.Equal("Gear Zap", hunter.Info.DisplayedNameEnglish);
            // The saved mod itself is reused, and no new hunter mod is added.
            Assert.Same(saved, Assert.Single(Part3SaveData.Data.bountyHunterMods));
            Assert.DoesNotContain(scene.Turns.Opponent.Queue, c => c.Info.name == "LeapBot");
            Assert.Equal(0, Part3SaveData.Data.battlesSinceBountyHunter);
            AssertNoEngineErrors();
        }
    }
}
