/*
 * These tests play whole battles through BattleScene and watch how the scales, turn count,
 * opponent lives and board change. Each test builds a scene, starts a battle, plays or places
 * cards, then rings the bell and runs frames until the expected state is reached. They check a
 * player win, a player loss, an opponent with a spare life, and an opponent that has no queue.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class BattleLoopTests : EngineTest
    {
        [Fact]
        public void PlayerWinsOnceTheScalesTipFiveTowardTheOpponent()
        {
            BattleScene.SetDeck("Bee", "Bee", "Bee", "Bee");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            Assert.Equal(1, scene.Turns.TurnNumber);
            for (int i = 0; i < 3; i++)
            {
                // Each Bee goes into the first empty player slot, so the three Bees fill columns
                // 0, 1 and 2.
                scene.PlayFromHand(scene.HandCard("Bee"), scene.PlayerSlots.Find(s => s.Card == null));
            }
            scene.EndTurn(draw: true);
            // After the first bell, the three unblocked Bees have tipped the scales by 3.
            Assert.Equal(3, scene.Life.Balance);
            scene.EndTurn();
            // Another 3 takes the balance past 5 and the battle ends on turn 2. Unlike
            // scene.RunUntil, this wait does not click through dialogue that is waiting for input.
            EngineHost.RunUntil(() => scene.Turns.GameEnded, 3000);

            Assert.True(scene.Turns.GameEnded);
            Assert.True(scene.Turns.PlayerWon);
            Assert.Equal(2, scene.Turns.TurnNumber);
            Assert.Equal(0, scene.Life.Balance);
            Assert.Null(Object.FindObjectOfType<Opponent>());
            Assert.Empty(scene.Board.CardsOnBoard);
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void ScalesTippedFiveTowardThePlayerLoseTheBattle()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // The Grizzly is marked as the opponent's card and faces an empty player row, so the
            // test expects its attack to end the battle during turn 1.
            scene.PutCard("Grizzly", scene.OpponentSlots[2]).SetIsOpponentCard(true);

            scene.RingBell();
            scene.RunUntil(() => scene.Turns.GameEnded, 3000);

            Assert.False(scene.Turns.PlayerWon);
            Assert.Equal(1, scene.Turns.TurnNumber);
            AssertNoEngineErrors();
        }

        [Fact]
        public void OpponentWithASecondLifeLosesOneAndTheScalesAreResetForTheNextExchange()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // The spare life is set after the battle starts. The Grizzly's direct hit then costs
            // the opponent one life instead of the battle.
            scene.Turns.Opponent.NumLives = 2;
            scene.PutCard("Grizzly", scene.PlayerSlots[1]);

            scene.EndTurn(draw: true);

            Assert.False(scene.Turns.GameEnded);
            Assert.Equal(1, scene.Turns.Opponent.NumLives);
            Assert.Equal(0, scene.Life.Balance);
            Assert.Equal(2, scene.Turns.TurnNumber);
            Assert.True(scene.PlayerCanAct);
            AssertNoEngineErrors();
        }

        [Fact]
        public void NoQueueOpponentPlaysItsTurnCardsStraightOntoTheBoard()
        {
            BattleScene scene = BattleScene.Build();
            // No mechanic is marked learned here, so the Default opponent comes out as a
            // NoPlayQueueOpponent. It is given Rabbit for turn 1 and Stoat plus Bee for turn 2.
            scene.StartBattle(Opponent.Type.Default, new[] { "Rabbit" }, new[] { "Stoat", "Bee" });
            Assert.IsType<NoPlayQueueOpponent>(scene.Turns.Opponent);
            Assert.Empty(scene.Turns.Opponent.Queue);

            scene.EndTurn();

            Assert.Equal(2, scene.Board.GetSlots(false).FindAll(s => s.Card != null).Count);
            Assert.Empty(scene.Turns.Opponent.Queue);
            AssertNoEngineErrors();
        }
    }
}
