/*
 * Checks the trapper's pelt shop for teeth. The constructor starts a post-tutorial run and marks
 * pelt buying and currency as learned. OpenShop sets the teeth, opens the node and waits until the
 * purchased pile is enabled and three pelts are on sale. PeltsForSale lists those pelts from left
 * to right, so tests can name a pelt by its index.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class BuyPeltsTests : EngineTest
    {
        public BuyPeltsTests()
        {
            MapTravelTests.StartPostTutorialRun();
            ProgressionData.SetMechanicLearned(MechanicsConcept.BuyingPelts);
            ProgressionData.SetMechanicLearned(MechanicsConcept.GainCurrency);
        }

        /// <summary>
        /// Keeps only enabled cards whose parent is the trapper itself and sorts them by local x,
        /// so index 0 is the leftmost pelt.
        /// </summary>
        private static List<SelectableCard> PeltsForSale(TableScene scene)
        {
            List<SelectableCard> pelts = new List<SelectableCard>(scene.Trapper.GetComponentsInChildren<SelectableCard>());
            pelts.RemoveAll(c => c.transform.parent != scene.Trapper.transform || !c.Enabled);
            pelts.Sort((a, b) => a.transform.localPosition.x.CompareTo(b.transform.localPosition.x));
            return pelts;
        }

        private static TableScene OpenShop(int teeth)
        {
            RunState.Run.currency = teeth;
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            scene.StartNode(new BuyPeltsNodeData());
            TableScene.RunClickingThrough(() => scene.PurchasedPile.Enabled && PeltsForSale(scene).Count == 3);
            return scene;
        }

        [Fact]
        public void TrapperGivesAFreeHarePeltThenSellsPeltsForTeethUntilThePileIsClicked()
        {
            TableScene scene = OpenShop(10);
            // The bowl shows one weight per tooth: 10 teeth give 10 weights.
            Assert.Equal(10, scene.Bowl.ActiveWeights.Count);
            Assert.Equal("PeltHare", RunState.DeckList[RunState.DeckList.Count - 1].name);
            int deckSize = RunState.DeckList.Count;

            // Two purchases of the pelt at index 1 take currency from 10 to 2, so each costs 4.
            // The pelt at index 2 costs more than 2 teeth, so that click changes nothing.
            scene.Click(PeltsForSale(scene)[1]);
            scene.Click(PeltsForSale(scene)[1]);
            Assert.Equal(2, RunState.Run.currency);
            scene.Click(PeltsForSale(scene)[2]);
            Assert.Equal(2, RunState.Run.currency);
            Assert.Equal(2, scene.Bowl.ActiveWeights.Count);

            scene.Click(scene.PurchasedPile);
            scene.RunUntilBackOnMap();

            Assert.Equal(deckSize + 2, RunState.DeckList.Count);
            Assert.Equal("PeltWolf", RunState.DeckList[deckSize].name);
            Assert.Equal("PeltWolf", RunState.DeckList[deckSize + 1].name);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Each case gives exactly the price in teeth, so a purchase must leave 0. At tier 2, pelt
        /// 2 costs 11, and after the trapper is beaten it costs 5, half of 11 rounded down. At tier
        /// 1 after that win, pelt 0 costs 1.
        /// </summary>
        [Theory]
        [InlineData(0, false, 0, 2)]
        [InlineData(2, false, 1, 6)]
        [InlineData(2, false, 2, 11)]
        [InlineData(2, true, 2, 5)]
        [InlineData(1, true, 0, 1)]
        public void PeltPricesRiseWithTheTierAndHalveOnceTheTrapperIsBeaten(int tier, bool trapperBeaten, int pelt, int price)
        {
            RunState.Run.regionTier = tier;
            if (trapperBeaten)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.TrapperTraderDefeated);
            }
            TableScene scene = OpenShop(price);
            int deckSize = RunState.DeckList.Count;

            scene.Click(PeltsForSale(scene)[pelt]);

            Assert.Equal(0, RunState.Run.currency);
            Assert.Equal(deckSize + 1, RunState.DeckList.Count);
            AssertNoEngineErrors();
        }
    }
}
