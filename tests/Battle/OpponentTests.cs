/*
 * Tests the Part 1 opponent's queue and surrender. Planned cards wait in the queue and move into
 * the board slot below them on the next turn, unless that slot is already taken. A beaten opponent
 * offers an olive branch, and clicking it ends the battle. QueueScene gives each test the same
 * setup: queue mechanic learned, eight Stoats in the deck, and Leshy built into the scene.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class OpponentTests : EngineTest
    {
        private static BattleScene QueueScene()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat");
            return BattleScene.Build(s => s.BuildLeshy());
        }

        [Fact]
        public void OpponentQueuesItsPlanAndPlaysTheQueueIntoTheSlotsBelowNextTurn()
        {
            BattleScene scene = QueueScene();
            // The plan has Stoat first and Wolf second. The assertions expect the Stoat to be
            // queued at the start and the Wolf to be queued after one turn.
            scene.StartBattle(Opponent.Type.Default, new[] { "Stoat" }, new[] { "Wolf" });

            Opponent opponent = scene.Turns.Opponent;
            Assert.IsType<Part1Opponent>(opponent);
            PlayableCard queued = Assert.Single(opponent.Queue);
            Assert.Equal("Stoat", queued.Info.name);
            Assert.Empty(scene.Board.GetSlots(false).FindAll(s => s.Card != null));
            // Saved before the turn ends so the check below can confirm the queued card landed in
            // the exact slot it was queued for.
            CardSlot slot = queued.QueuedSlot;

            scene.EndTurn(draw: true);

            Assert.Same(queued, slot.Card);
            Assert.Equal("Wolf", Assert.Single(opponent.Queue).Info.name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AQueuedCardWaitsWhileItsSlotIsTaken()
        {
            BattleScene scene = QueueScene();
            scene.StartBattle(Opponent.Type.Default, new[] { "Stoat" });
            PlayableCard queued = scene.Turns.Opponent.Queue[0];
            PlayableCard blocker = scene.PutCard("Snapper", queued.QueuedSlot);
            // The Snapper takes the queued card's slot and is flagged as an opponent card. The
            // queued Stoat must therefore stay in the queue instead of replacing it.
            blocker.SetIsOpponentCard(true);

            scene.EndTurn(draw: true);

            Assert.Same(blocker, queued.QueuedSlot.Card);
            Assert.Contains(queued, scene.Turns.Opponent.Queue);
            AssertNoEngineErrors();
        }

        [Fact]
        public void BeatenOpponentOffersTheOliveBranchAndTakingItWinsTheBattle()
        {
            BattleScene scene = QueueScene();
            scene.StartBattle(Opponent.Type.Default);
            // With ExtraTurnsToSurrender at zero the offer comes as soon as the opponent
            // qualifies. The loop stops at four turns or at the offer, and the turn number must
            // read exactly 4.
            scene.Turns.Opponent.ExtraTurnsToSurrender = 0;
            scene.PutCard("Stoat", scene.PlayerSlots[0]);
            for (int i = 0; i < 4 && !scene.Turns.Opponent.OfferingSurrender; i++)
            {
                scene.EndTurn(draw: true);
            }
            Assert.True(scene.Turns.Opponent.OfferingSurrender);
            Assert.Equal(4, scene.Turns.TurnNumber);

            LeshyAnimationController leshy = LeshyAnimationController.Instance;
            // The olive branch is a private interactable on Leshy's animation controller.
            scene.Click(Get<MainInputInteractable>(leshy, "oliveBranch"));
            EngineHost.RunUntil(() => scene.Turns.GameEnded, 3000);

            // Either a cleared opponent or one marked Surrendered counts, since the opponent may
            // be gone once the game ends.
            Assert.True(scene.Turns.Opponent == null || scene.Turns.Opponent.Surrendered);
            Assert.True(scene.Turns.PlayerWon);
            Assert.Equal("surrender_accept", leshy.LeftArm.GetComponent<Animator>().CurrentStateName);
            AssertNoEngineErrors();
        }
    }
}
