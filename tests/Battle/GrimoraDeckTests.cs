/*
 * Checks Grimora's part: a battle in the Part1_Grimora scene deals from her saved starter deck,
 * with Skeletons as the side cards and no items, and her card choice generator offers a fixed set
 * of three cards.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class GrimoraDeckTests : EngineTest
    {
        [Fact]
        public void GrimoraBattleDealsFromHerStarterDeckWithSkeletonsOnTheSideAndNoItems()
        {
            // A consumable is added to the run before the build, so the empty item list shows that
            // run items are not carried into this battle.
            RunState.Run.consumables.Add("SquirrelBottle");
            BattleScene scene = BattleScene.BuildScene("Part1_Grimora");
            scene.StartBattle();

            List<PlayableCard> hand = scene.Hand.CardsInHand;
            Assert.Equal("Skeleton", hand[0].Info.name);
            // Four cards in hand, with the Skeleton side card first. Three deck cards dealt leaves
            // 2 in the deck, and the side pile is left at 9.
            Assert.Equal(4, hand.Count);
            Assert.Equal(3, GrimoraSaveData.Data.deck.Cards.FindAll(c => c.name == "Gravedigger").Count);
            Assert.Equal(2, GrimoraSaveData.Data.deck.Cards.FindAll(c => c.name == "FrankNStein").Count);
            Assert.Equal(2, scene.Piles.Deck.CardsInDeck);
            Assert.Equal(9, scene.Piles.SideDeck.CardsInDeck);
            Assert.Empty(Singleton<ItemsManager>.Instance.SaveDataItemsList);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GrimoraOffersRevenantBonehoundAndBanshee()
        {
            List<CardChoice> choices = new GrimoraCardChoiceGenerator().GenerateChoices(null, 7);

            // The names are sorted so the comparison does not depend on the order in which the
            // choices were generated.
            List<string> names = choices.ConvertAll(c => c.CardInfo.name);
            names.Sort();
            Assert.Equal(new[] { "Banshee", "Bonehound", "Revenant" }, names.ToArray());
        }
    }
}
