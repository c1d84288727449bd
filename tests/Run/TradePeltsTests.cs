/*
 * Drives the pelt trader node through the table scene, starting from a run already past the
 * tutorial. One test trades two pelt tiers and checks the deck that comes back. The other visits
 * with no pelts and checks the teeth paid.
 */
using System.Collections.Generic;
using DiskCardGame;
using Xunit;

namespace Tests.Run
{
    public class TradePeltsTests : EngineTest
    {
        public TradePeltsTests()
        {
            // Each test builds its own deck after this, on a run already past the tutorial.
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void EachPeltTierGetsARoundOfEightOffersAndEachPickSpendsAPelt()
        {
            BattleDeck("Stoat", "PeltHare", "PeltHare", "PeltWolf");
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            scene.StartNode(new TradePeltsNodeData());

            // Clicks through dialogue until the trader has laid out eight enabled offers, the
            // round for the hare pelts.
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(scene.Trader).Count == 8);
            scene.Click(TableScene.EnabledCards(scene.Trader)[0]);
            // Only seven offers stay enabled after a pick, so the chosen card is disabled. The
            // next click spends the second hare pelt.
            Assert.Equal(7, TableScene.EnabledCards(scene.Trader).Count);
            scene.Click(TableScene.EnabledCards(scene.Trader)[3]);

            // The wolf pelt round: the pile still holds the deck less the pelt laid out, and the
            // offers carry a random learned sigil.
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(scene.Trader).Count == 8);
            Assert.Equal(3, scene.DeckPile.NumCards);
            SelectableCard offer = TableScene.EnabledCards(scene.Trader)[5];
            Assert.Contains(offer.Info.Mods, m => m.abilities.Count == 1);
            string picked = offer.Info.name;
            scene.Click(offer);
            scene.RunUntilBackOnMap();

            List<string> deck = RunState.DeckList.ConvertAll(c => c.name);
            // Stoat plus three bought cards makes four, with every pelt traded away.
            Assert.Equal(4, deck.Count);
            Assert.DoesNotContain(deck, n => n.StartsWith("Pelt"));
            // The card bought last ends up at the end of the deck list.
            Assert.Equal(picked, deck[3]);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.TradingPelts));
            AssertNoEngineErrors();
        }

        [Fact]
        public void WithoutPeltsTheTraderPaysFiveTeeth()
        {
            BattleDeck("Stoat", "Wolf");
            RunState.Run.currency = 1;
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            scene.StartNode(new TradePeltsNodeData());
            // With no pelts there are no offers to wait on, so the loop runs until the map is
            // back, fully unrolled and not mid-transition.
            TableScene.RunClickingThrough(() => scene.Flow.CurrentGameState == GameState.Map && scene.Map.FullyUnrolled && !scene.Flow.Transitioning);

            // Currency goes from 1 to 6, five teeth paid, and the deck of two is left unchanged.
            Assert.Equal(6, RunState.Run.currency);
            Assert.Equal(2, RunState.DeckList.Count);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Shorthand for the battle scene's deck setter, called before the table is built.
        /// </summary>
        private static void BattleDeck(params string[] names)
        {
            Tests.Battle.BattleScene.SetDeck(names);
        }
    }
}
