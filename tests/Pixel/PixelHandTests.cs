using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;

namespace Tests.Pixel
{
    /// <summary>
    /// Opening hand, hand layout, running out of cards, the deck counter and the clover.
    /// </summary>
    public class PixelHandTests : EngineTest
    {
        /// <summary>
        /// Four cards sit at the capped spacing of 0.4425; ten cards (four dealt plus six drawn)
        /// squeeze to 0.38.
        /// </summary>
        [Theory]
        [InlineData(0, 0.4425f)]
        [InlineData(6, 0.38f)]
        public void HandSpacingIsCappedAndShrinksWithMoreCards(int extraDraws, float spacing)
        {
            PixelBattle battle = PixelBattle.Start("Stoat", new EncounterData());
            for (int i = 0; i < extraDraws; i++)
            {
                CustomCoroutine.Instance.StartCoroutine(battle.Scene.Piles.DrawCardFromDeck());
                EngineHost.RunFrames(2);
            }
            // Enough frames for the last draw to finish and the hand to settle before positions
            // are read.
            EngineHost.RunFrames(120);

            List<PlayableCard> hand = battle.Scene.Hand.CardsInHand;
            Assert.Equal(4 + extraDraws, hand.Count);
            Assert.Equal(spacing, hand[1].transform.localPosition.x - hand[0].transform.localPosition.x, 2);
            // The hand is centred, so the first and last card sit at mirrored x and their sum is
            // zero.
            Assert.Equal(0f, hand[0].transform.localPosition.x + hand[hand.Count - 1].transform.localPosition.x, 2);
            AssertNoEngineErrors();
        }

        [Fact]
        public void EmptyDeckTurnsTheCountRedThenStarvationSetsIn()
        {
            PixelBattle battle = PixelBattle.Start("Stoat", new EncounterData(), 5);
            SpriteRenderer deckSprite = EngineTestAccess.Get<SpriteRenderer>(battle.Scene.DeckCount, "sprite");
            Assert.NotEqual(GameColors.Instance.brightRed, deckSprite.color);

            // The first round empties the deck, and the counter turns red at zero before any
            // starvation.
            battle.Click(battle.Scene.Bell);
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            Assert.Equal(0, battle.Scene.Piles.Deck.CardsInDeck);
            Assert.Equal(GameColors.Instance.brightRed, deckSprite.color);

            // Only the next draw from the empty deck brings the single starvation message and a
            // Starvation card on the opponent's side.
            battle.Click(battle.Scene.Bell);
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            Assert.Equal(new List<string> { "You are out of cards. Starvation sets in!" }, battle.Messages);
            Assert.Contains(battle.Scene.OpponentSlots, x => x.Card != null && x.Card.Info.name == "Starvation");
            AssertNoEngineErrors();
        }

        [Fact]
        public void CloverRedealsTheOpeningHandOnce()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.GBCCloverFound);
            PixelBattle battle = PixelBattle.Start("Stoat", new EncounterData());
            GenericUIButton button = EngineTestAccess.Get<GenericUIButton>(battle.Scene.Clover, "button");
            battle.RunUntil(() => button.Enabled);
            List<PlayableCard> firstHand = new List<PlayableCard>(battle.Scene.Hand.CardsInHand);

            battle.Click(button);
            // Wait until the hand holds four cards, none of them from the first hand.
            battle.RunUntil(() => battle.Scene.Hand.CardsInHand.Count == 4 && !battle.Scene.Hand.CardsInHand.Exists(firstHand.Contains));
            Assert.Equal(16, battle.Scene.Piles.Deck.CardsInDeck);
            // The clover redeals only once: its button stays off afterwards, and then the clover
            // is hidden.
            Assert.False(button.Enabled);
            battle.RunUntil(() => !battle.Scene.Clover.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Without the GBCCloverFound story event the clover is never shown.
        /// </summary>
        [Fact]
        public void CloverStaysAwayUntilFound()
        {
            PixelBattle battle = PixelBattle.Start("Stoat", new EncounterData());

            Assert.False(battle.Scene.Clover.gameObject.activeSelf);
            AssertNoEngineErrors();
        }
    }
}
