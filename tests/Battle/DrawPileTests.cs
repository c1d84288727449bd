/*
 * Checks the player's draw piles: drawing from the main pile or the side pile, what the opening
 * hand holds when a draw is rigged, the hint shown when a pile is clicked outside the draw phase,
 * starvation once both piles are empty, and the DoubleDraw and TutorDraw boons. Each test sets the
 * player deck with BattleScene.SetDeck before building the scene and then drives draws through
 * clicks or DrawFrom. The expected counts follow from an opening hand of one side card plus three
 * deck cards, with the side pile left at 9.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class DrawPileTests : EngineTest
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DrawPhaseDrawsFromThePileThePlayerClicks(bool sidePile)
        {
            // Five deck cards with three dealt at the start leave 2 in the main pile when the draw
            // phase begins.
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Grizzly");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            int side = scene.Piles.SideDeck.CardsInDeck;
            int main = scene.Piles.Deck.CardsInDeck;
            // Ending the turn without a draw leaves the scene in the player's draw phase, where a
            // pile can be chosen.
            scene.EndTurn();
            Assert.True(scene.Turns.IsPlayerDrawPhase);

            scene.DrawFrom(sidePile ? scene.SidePile : scene.Pile);

            // Only the chosen pile goes down by one. The deck holds no Squirrels, so the fifth
            // hand card is a Squirrel only when it came from the side pile.
            Assert.Equal(sidePile ? side - 1 : side, scene.Piles.SideDeck.CardsInDeck);
            Assert.Equal(sidePile ? main : main - 1, scene.Piles.Deck.CardsInDeck);
            Assert.Equal(5, scene.Hand.CardsInHand.Count);
            Assert.Equal(sidePile, scene.Hand.CardsInHand[4].Info.name == "Squirrel");
            // The number of cards each pile object shows must match the count its deck reports.
            Assert.Equal(scene.Piles.SideDeck.CardsInDeck, scene.SidePile.NumCards);
            Assert.Equal(scene.Piles.Deck.CardsInDeck, scene.Pile.NumCards);
            AssertNoEngineErrors();
        }

        [Fact]
        public void OpeningHandIsOneSideCardAndThreeDeckCardsWithRiggedDrawsIncluded()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Wolf", "Grizzly");
            // A Grizzly is rigged, so it must be in the opening hand and the rigged list must be
            // used up.
            RunState.Run.riggedDraws.Add("Grizzly");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();

            List<PlayableCard> hand = scene.Hand.CardsInHand;
            // Four cards in hand: the side card Squirrel first, then three from the deck, which
            // leaves 7 - 3 = 4 in the main pile and 9 in the side pile.
            Assert.Equal(4, hand.Count);
            Assert.Equal("Squirrel", hand[0].Info.name);
            Assert.Contains(hand, c => c.Info.name == "Grizzly");
            Assert.Equal(4, scene.Piles.Deck.CardsInDeck);
            Assert.Equal(9, scene.Piles.SideDeck.CardsInDeck);
            Assert.Empty(RunState.Run.riggedDraws);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ClickingAPileOutsideTheDrawPhaseOnlyGivesAHint(bool firstTurn)
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            if (!firstTurn)
            {
                // When this is not the first turn, one full turn with a draw is played, so the
                // player has already drawn this turn.
                scene.EndTurn(draw: true);
            }
            int handCount = scene.Hand.CardsInHand.Count;
            // The test waits for any text event to finish, so the hint read below belongs to this
            // click.
            EngineHost.RunUntil(() => !scene.Text.PlayingEvent, 600);

            scene.Click(scene.Pile);

            // A click outside the draw phase must not change the hand; only the hint text changes.
            Assert.Equal(handCount, scene.Hand.CardsInHand.Count);
            string text = Get<UnityEngine.UI.Text>(scene.Text, "textMesh").text;
            Assert.Contains(firstTurn ? "SECOND TURN" : "ALREADY DRAWN", text);
            AssertNoEngineErrors();
        }
    
        [Theory]
        [InlineData(0, false, 0)]
        [InlineData(4, true, 0)]
        [InlineData(8, true, 1)]
        public void WithBothPilesEmptyAStarvationCardJoinsTheOpponent(int turnsExhausted, bool flying, int damageToPlayer)
        {
            // The three deck cards all go into the opening hand. Clearing the side deck then
            // leaves both piles empty.
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            scene.Piles.SideDeck.ClearCards();
            // The exhaustion counter is set through reflection to start each case at a known turn
            // count.
            Set(scene.Piles, "turnsSinceExhausted", turnsExhausted);

            scene.EndTurn();
            scene.RunUntilMainPhase();

            PlayableCard starvation = scene.OpponentSlots[0].Card;
            Assert.Equal("Starvation", starvation.Info.name);
            // Starvation's attack is 1 plus the turns already exhausted: 1, 5 or 9 across the
            // three cases. Flying is expected from 4 turns on, and the player takes 1 damage only
            // in the 8-turn case.
            Assert.Equal(1 + turnsExhausted, starvation.Attack);
            Assert.Equal(flying, starvation.HasAbility(Ability.Flying));
            Assert.Equal(damageToPlayer, scene.Life.PlayerDamage);
            // Each starvation turn raises the exhaustion counter by one.
            Assert.Equal(turnsExhausted + 1, Get<int>(scene.Piles, "turnsSinceExhausted"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void StarvationKillsACardWhenTheOpponentRowIsFull()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            scene.Piles.SideDeck.ClearCards();
            // Every opponent slot is filled with a Rabbit before starvation arrives.
            foreach (CardSlot slot in scene.OpponentSlots)
            {
                scene.PutCard("Rabbit", slot);
            }

            scene.EndTurn();
            scene.RunUntilMainPhase();

            // Starvation still gets onto the board: one Rabbit is removed, leaving 3, and a single
            // Starvation takes a slot.
            Assert.Equal(3, scene.Board.GetSlots(false).FindAll(s => s.Card != null && s.Card.Info.name == "Rabbit").Count);
            Assert.Single(scene.Board.GetSlots(false).FindAll(s => s.Card != null && s.Card.Info.name == "Starvation"));
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void DoubleDrawBoonGivesTwoDrawsEachDrawPhase()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Wolf", "Wolf");
            RunState.Run.playerDeck.AddBoon(BoonData.Type.DoubleDraw);
            // The first-person rig is built so that the piles can be clicked.
            BattleScene scene = BattleScene.Build(s => s.BuildFirstPersonRig());
            scene.StartBattle();
            int hand = scene.Hand.CardsInHand.Count;

            scene.EndTurn();
            // The first click draws from the side pile. The test then waits until that pile can no
            // longer be drawn from this phase before it takes the second draw from the main pile.
            scene.Click(scene.SidePile);
            scene.RunUntil(() => !scene.CanDrawFrom(scene.SidePile), 600);
            scene.DrawFrom(scene.Pile);

            Assert.Equal(hand + 2, scene.Hand.CardsInHand.Count);
            // Deck 6 - 3 opening - 1 = 2 and side 10 - 1 opening - 1 = 8, so each pile gave
            // exactly one of the two draws.
            Assert.Equal(2, scene.Piles.Deck.CardsInDeck);
            Assert.Equal(8, scene.Piles.SideDeck.CardsInDeck);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TutorDrawBoonLetsThePlayerPickTheCardFromTheDeck()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Wolf", "Grizzly", "Bee");
            RunState.Run.playerDeck.AddBoon(BoonData.Type.TutorDraw);
            BattleScene scene = BattleScene.Build(s => s.BuildFirstPersonRig());
            scene.StartBattle();
            // The opening hand is random, so the target is the first single-copy card out of
            // Grizzly, Bee and Wolf that is still in the deck.
            string target = System.Array.Find(new[] { "Grizzly", "Bee", "Wolf" }, n => scene.Piles.Deck.GetCardByName(n) != null);
            scene.EndTurn();

            // With TutorDraw, clicking the main pile offers the deck as selectable cards. The test
            // waits until the target is shown and enabled, then picks it.
            scene.Click(scene.Pile);
            scene.RunUntil(() => System.Array.Exists(Object.FindObjectsOfType<SelectableCard>(), c => c.Info != null && c.Info.name == target && c.Enabled), 600);
            scene.Click(System.Array.Find(Object.FindObjectsOfType<SelectableCard>(), c => c.Info != null && c.Info.name == target && c.Enabled));
            scene.RunUntilMainPhase();

            Assert.NotNull(scene.HandCard(target));
            Assert.Null(scene.Piles.Deck.GetCardByName(target));
            // Of the 7 cards, 3 were dealt and 1 was picked, which leaves 3 in the deck.
            Assert.Equal(3, scene.Piles.Deck.CardsInDeck);
            AssertNoEngineErrors();
        }
    }
}
