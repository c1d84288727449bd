/*
 * These tests check how the opponent chooses plays. One test runs a live battle in which the
 * opponent queues a Wolf. The others work on a bare BoardState, without a scene, to check the
 * combat simulator, turn advancing, board scoring and which slots the boss AIs pick. Card builds a
 * CardInfo with extra abilities added as modifications. Place writes a CardState straight into a
 * board slot, so the tests control the whole board.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class AITests : EngineTest
    {
        [Fact]
        public void OpponentQueuesItsCardWhereTheSimulatedTurnScoresBest()
        {
            // This must run before the battle starts, so that the opponent keeps a queue instead
            // of playing cards straight onto the board, which is the case
            // NoPlayQueueOpponentPlaysItsTurnCardsStraightOntoTheBoard checks.
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            // SetDeck runs before Build, so Build keeps this six-Stoat deck instead of putting in
            // its default deck.
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build(s => s.BuildLeshy());
            // The null first turn becomes an empty list, so the opponent plays nothing on turn 1
            // and queues the Wolf during the opponent turn that the bell starts.
            scene.StartBattle(Opponent.Type.Default, null, new[] { "Wolf" });
            // The only player card is in column 2, and that column is where the queue choice is
            // expected to land.
            scene.PutCard("Stoat", scene.PlayerSlots[2]);

            scene.EndTurn();

            // Assert.Single fails unless the queue holds exactly one card, which is the Wolf from
            // the turn plan.
            PlayableCard wolf = Assert.Single(scene.Turns.Opponent.Queue);
            Assert.Same(scene.OpponentSlots[2], wolf.QueuedSlot);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Each ability becomes its own CardModificationInfo on the card's Mods. With no abilities
        /// given, the card comes back with no mods added.
        /// </summary>
        private static CardInfo Card(string name, params Ability[] abilities)
        {
            CardInfo info = CardLoader.GetCardByName(name);
            foreach (Ability ability in abilities)
            {
                info.Mods.Add(new CardModificationInfo(ability));
            }
            return info;
        }

        /// <summary>
        /// The flag picks the row and index picks the column. Any card already in that slot is
        /// replaced. The CardState starts with the card's printed attack and health, a new status
        /// and a link back to its slot. It is returned so tests can check its health or status
        /// after simulating.
        /// </summary>
        private static BoardState.CardState Place(BoardState board, bool player, int index, CardInfo info)
        {
            BoardState.SlotState slot = (player ? board.playerSlots : board.opponentSlots)[index];
            slot.card = new BoardState.CardState(info, info.Attack, info.Health, null, new PlayableCardStatus(), slot);
            return slot.card;
        }

        // Player's Stoat (1/2) in slot 1 attacks the opponent card in slot 1.
        [Theory]
        [InlineData(Ability.Flying, Ability.NUM_ABILITIES, 1, 2)]
        [InlineData(Ability.Flying, Ability.Reach, 0, 1)]
        [InlineData(Ability.NUM_ABILITIES, Ability.PreventAttack, 0, 2)]
        [InlineData(Ability.NUM_ABILITIES, Ability.DeathShield, 0, 2)]
        [InlineData(Ability.Deathtouch, Ability.NUM_ABILITIES, 0, -1)]
        public void SimulatedAttackFollowsFlyingReachBlockersShieldsAndDeathtouch(Ability attackerAbility, Ability defenderAbility, int directDamage, int defenderHealthLeft)
        {
            // Ability.NUM_ABILITIES stands for "no ability" in the cases. With a 1/2 Stoat
            // attacking: Flying against nothing flies over for 1 direct damage and the defender
            // keeps 2 health; Reach blocks the flyer, so there is 0 direct damage and the defender
            // drops to 1; PreventAttack and DeathShield both leave the defender at 2; Deathtouch
            // removes the defender.
            BoardState board = BoardState.GenerateEmptyBoardState();
            Place(board, true, 1, attackerAbility == Ability.NUM_ABILITIES ? Card("Stoat") : Card("Stoat", attackerAbility));
            Place(board, false, 1, defenderAbility == Ability.NUM_ABILITIES ? Card("Stoat") : Card("Stoat", defenderAbility));

            BoardStateSimulator.SimulateCombatPhase(board, true);

            Assert.Equal(directDamage, board.opponentDamage);
            BoardState.CardState defender = board.opponentSlots[1].card;
            // A removed defender is reported as -1, which is what the Deathtouch case expects.
            Assert.Equal(defenderHealthLeft, defender == null ? -1 : defender.health);
        }

        [Fact]
        public void ASimulatedCardWithNoAttackDoesNotAttack()
        {
            BoardState board = BoardState.GenerateEmptyBoardState();
            // The Squirrel has no attack. If it attacked anyway, the defender's DeathShield would
            // be marked lost.
            Place(board, true, 1, Card("Squirrel"));
            BoardState.CardState defender = Place(board, false, 1, Card("Stoat", Ability.DeathShield));

            BoardStateSimulator.SimulateCombatPhase(board, true);

            Assert.False(defender.status.lostShield);
        }

        [Fact]
        public void SharpHitsBackAndAnExplosionDealsTenToNeighboursAndTheOpposingCard()
        {
            // Trace: the Stoat in player column 0 faces an empty column and deals the 1 direct
            // damage. The Wolf kills the Sharp, exploding Stoat. That explosion then removes the
            // Wolf opposite it and the Grizzly next to it. The player's Stoat in column 0 is not
            // opposite the exploding card, so it keeps its 2 health.
            BoardState board = BoardState.GenerateEmptyBoardState();
            Place(board, true, 0, Card("Stoat"));
            Place(board, true, 1, Card("Wolf"));
            Place(board, false, 1, Card("Stoat", Ability.Sharp, Ability.ExplodeOnDeath));
            Place(board, false, 2, Card("Grizzly"));

            BoardStateSimulator.SimulateCombatPhase(board, true);

            Assert.Null(board.opponentSlots[1].card);
            Assert.Null(board.playerSlots[1].card);
            Assert.Null(board.opponentSlots[2].card);
            Assert.Equal(2, board.playerSlots[0].card.health);
            Assert.Equal(1, board.opponentDamage);
        }

        [Fact]
        public void TailOnHitLeavesATailAndSentryHitsANewlyQueuedCard()
        {
            BoardState board = BoardState.GenerateEmptyBoardState();
            Place(board, true, 1, Card("Wolf"));
            Place(board, false, 1, Card("Stoat", Ability.TailOnHit));
            Place(board, true, 3, Card("Stoat", Ability.Sentry));
            BoardState.CardState queued = Place(board, false, 3, Card("Wolf"));

            // Advancing by zero turns with the Wolf marked as newly played lets the Sentry in
            // column 3 hit it once, before any combat.
            BoardStateSimulator.AdvanceStateByTurns(board, 0, new List<BoardState.CardState> { queued });
            Assert.Equal(1, queued.health);
            BoardStateSimulator.SimulateCombatPhase(board, true);

            // After the hit, column 1 holds the tail card and the TailOnHit Stoat has moved one
            // column to the right.
            Assert.Equal("DefaultTail", board.opponentSlots[1].card.info.name);
            Assert.Equal(Ability.TailOnHit, board.opponentSlots[2].card.info.Abilities[0]);
        }

        [Theory]
        [InlineData(0, 0, 150)]
        [InlineData(1, 0, 50)]
        [InlineData(1, 1, 1)]
        [InlineData(3, 1, 0)]
        public void EvaluatorPushesConduitsOutwardAndCellsInward(int index, int kind, int positionBonus)
        {
            // kind 0 places a ConduitNull Stoat and kind 1 places a CellBuffSelf Stoat. Across the
            // cases, only the column changes. A conduit scores 150 in column 0 and 50 in column 1.
            // A cell scores 1 in column 1 and 0 in column 3.
            BoardState board = BoardState.GenerateEmptyBoardState();
            CardInfo info = Card("Stoat", kind == 0 ? Ability.ConduitNull : Ability.CellBuffSelf);
            Place(board, false, index, info);
            board.playerDamage = 3;
            board.opponentDamage = 1;

            int score = BoardStateEvaluator.EvaluateBoardState(board);

            // The card and both damage totals are the same in every case, so the expected score
            // differs only by positionBonus.
            Assert.Equal(2 + (2 * 1 + 2) + positionBonus, score);
        }

        [Theory]
        [InlineData("GBCP03AI", new[] { 0, 1, 2, 3 })]
        [InlineData("GBCAnglerAI", new[] { 3, 1, 0, 2 })]
        public void BossAIsKeepTheirOwnSlotOrder(string aiId, int[] expected)
        {
            BattleScene scene = BattleScene.Build();
            // The slots are handed over out of order (3, 1, 0, 2) so that the test can tell an AI
            // that sorts them from one that keeps them as given.
            CardSlot[] slots = { scene.OpponentSlots[3], scene.OpponentSlots[1], scene.OpponentSlots[0], scene.OpponentSlots[2] };
            // The AI type is found by name in the DiskCardGame namespace and created with its
            // parameterless constructor.
            AI ai = (AI)System.Activator.CreateInstance(CustomType.GetType("DiskCardGame", aiId));

            List<CardSlot> chosen = ai.SelectSlotsForCards(new List<CardInfo> { Card("Salmon"), Card("Stoat") }, slots);

            // Both AIs return an order for all four offered slots, even though only two cards are
            // offered. GBCP03AI sorts them left to right, while GBCAnglerAI keeps the order it was
            // given.
            Assert.Equal(expected, chosen.ConvertAll(s => s.Index).ToArray());
        }

        [Fact]
        public void MycologistOnlyUsesTheOuterSlots()
        {
            BattleScene scene = BattleScene.Build();
            // A game is started on the bare scene before the AI is asked to choose.
            scene.Turns.StartGame(new EncounterData());
            AI ai = new MycologistAI();

            List<CardSlot> chosen = ai.SelectSlotsForCards(new List<CardInfo> { Card("Stoat") }, scene.OpponentSlots.ToArray());

            // The first choice, and then every choice, must be one of the outer columns, 0 or 3.
            Assert.Contains(chosen[0].Index, new[] { 0, 3 });
            Assert.All(chosen, s => Assert.Contains(s.Index, new[] { 0, 3 }));
        }
    }
}
