using DiskCardGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Battle
{
    public class BattleLoopTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public BattleLoopTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        [Fact]
        public void PlayerWinsOnceTheScalesTipFiveTowardTheOpponent()
        {
            BattleScene.SetDeck("Bee", "Bee", "Bee", "Bee");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            Assert.Equal(1, scene.Turns.TurnNumber);
            for (int i = 0; i < 3; i++)
            {
                scene.PlayFromHand(scene.HandCard("Bee"), scene.PlayerSlots.Find(s => s.Card == null));
            }
            output.WriteLine("board: " + string.Join(",", scene.Board.CardsOnBoard.ConvertAll(c => c.Info.name)));
            scene.EndTurn(draw: true);
            Assert.Equal(3, scene.Life.Balance);
            scene.EndTurn();
            EngineHost.RunUntil(() => scene.Turns.GameEnded, 3000);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            Assert.True(scene.Turns.GameEnded);
            Assert.True(scene.Turns.PlayerWon);
            Assert.Equal(2, scene.Turns.TurnNumber);
            Assert.Equal(0, scene.Life.Balance);
            Assert.Null(Object.FindObjectOfType<Opponent>());
            Assert.Empty(scene.Board.CardsOnBoard);
            AssertNoEngineErrors();
        }
    }
}
