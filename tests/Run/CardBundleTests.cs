using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class CardBundleTests : EngineTest
    {
        /// <summary>
        /// [debug] No node starts this sequencer; it is run here as the choice node would.
        /// </summary>
        [Fact]
        public void TheBundleOffersThreeRandomCardsAndTheSequenceNeverEnds()
        {
            MapTravelTests.StartPostTutorialRun();
            CardBundleChoicesSequencer bundles = null;
            SelectableCardArray bundle = null;
            TableScene scene = TableScene.Build(s =>
            {
                bundles = BattleScene.Child<CardBundleChoicesSequencer>("Bundles", null);
                Set(bundles, "deckPile", s.DeckPile);
                bundle = BattleScene.Child<SelectableCardArray>("Bundle", bundles.transform);
                Set(bundle, "selectableCardPrefab", s.SelectableCardPrefab);
                Set(bundles, "bundles", new List<SelectableCardArray> { bundle });
            });
            scene.RunUntilBackOnMap();
            bundles.StartCoroutine(bundles.ChooseCards(new CardChoicesNodeData()));
            EngineHost.RunSeconds(5f);

            SelectableCard[] offered = bundle.GetComponentsInChildren<SelectableCard>();
            Assert.Equal(3, offered.Length);
            Assert.All(offered, c => Assert.NotNull(c.Info));
            // The deck pile is never cleared away, as the sequence never hands back.
            Assert.True(scene.DeckPile.NumCards > 0);
            AssertNoEngineErrors();
        }
    }
}
