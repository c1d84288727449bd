/*
 * Plays pixel battles through PixelBattle clicks and checks four results. These are a win whose
 * excess damage becomes foils, a cancelled card placement, the position of a queued opponent card,
 * and overkill damage carried onto a queued card.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;

namespace Tests.Pixel
{
    public class PixelBattleTests : EngineTest
    {
        /// <summary>
        /// Builds an encounter with one start condition whose opponent queue holds the named card
        /// at the given index. Tests match that index against QueueSlots.
        /// </summary>
        private static EncounterData QueueFor(int slot, string card)
        {
            EncounterData encounter = new EncounterData();
            EncounterData.StartCondition start = new EncounterData.StartCondition();
            start.cardsInOpponentQueue[slot] = CardLoader.GetCardByName(card);
            encounter.startConditions.Add(start);
            return encounter;
        }

        [Fact]
        public void BattleFromStartGameToAWinnerThroughClicks()
        {
            PixelBattle battle = PixelBattle.Start("Angler_Fish_Good", new EncounterData());
            // Starting the battle leaves four cards in hand.
            Assert.Equal(4, battle.Scene.Hand.CardsInHand.Count);

            for (int i = 0; i < 4; i++)
            {
                // Index 0 each time: the card just played leaves the hand, so the next one moves
                // to the front.
                battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[i]);
            }
            battle.Click(battle.Scene.Bell);
            battle.RunUntilEnded();

            // 8 damage: 5 tip the scales, the 3 past the win become foils.
            Assert.True(battle.Scene.Turns.PlayerWon);
            Assert.Equal(3, SaveData.Data.currency);
            Assert.Equal("Foils Gained!", EngineTestAccess.Get<PixelText>(battle.Scene.ExcessPanel, "headerText").Text);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(KeyCode.Backspace)]
        [InlineData(KeyCode.Mouse0)]
        public void CancelOrSelectOffASlotCancelsPlacement(KeyCode key)
        {
            PixelBattle battle = PixelBattle.Start("Angler_Fish_Good", new EncounterData());
            PlayableCard card = battle.Scene.Hand.CardsInHand[0];
            battle.Click(card);
            Assert.True(battle.Scene.Board.ChoosingSlot);

            // The pointer rests on an opponent slot, which is not a valid placement. Both a Select
            // click there and Backspace should end slot choosing.
            Physics2D.PointerHit2D = battle.Scene.OpponentSlots[0].GetComponent<Collider2D>();
            Input.TapKey(key);
            EngineHost.RunFrames(3);

            Assert.False(battle.Scene.Board.ChoosingSlot);
            Assert.Contains(card, battle.Scene.Hand.CardsInHand);
            Assert.All(battle.Scene.PlayerSlots, x => Assert.Null(x.Card));
            AssertNoEngineErrors();
        }

        [Fact]
        public void QueuedOpponentCardRestsBelowItsQueueSlotMirrored()
        {
            PixelBattle battle = PixelBattle.Start("Angler_Fish_Good", QueueFor(2, "Stoat"));

            // Only the Stoat was queued, so it is the first card in the queue.
            PlayableCard queued = battle.Scene.Turns.Opponent.Queue[0];
            Vector3 slot = battle.Scene.QueueSlots[2].transform.position;
            // Checked to three decimal places: the card sits 0.13 below its queue slot at the same
            // x, and its -1, -1 scale flips it on both axes.
            Assert.Equal(slot.y - 0.13f, queued.transform.position.y, 3);
            Assert.Equal(slot.x, queued.transform.position.x, 3);
            Assert.Equal(new Vector2(-1f, -1f), (Vector2)queued.transform.localScale);
            AssertNoEngineErrors();
        }

        [Fact]
        public void QueuedCardTakesOverkillAndTheTextSaysSo()
        {
            EncounterData encounter = QueueFor(0, "Stoat");
            encounter.startConditions[0].cardsInOpponentSlots[0] = CardLoader.GetCardByName("Squirrel");
            PixelBattle battle = PixelBattle.Start("Angler_Fish_Good", encounter);
            battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[0]);

            battle.Click(battle.Scene.Bell);
            // Waits for the first message to be read on; that message is the overkill line.
            battle.RunUntil(() => battle.Messages.Count > 0);

            // The 2-power attack kills the 0/1 squirrel; 1 goes on to the 1/2 stoat behind it.
            Assert.Equal("Stoat was dealt overkill damage!", battle.Messages[0]);
            Assert.Equal(1, battle.Scene.Turns.Opponent.Queue[0].Health);
            AssertNoEngineErrors();
        }
    }
}
