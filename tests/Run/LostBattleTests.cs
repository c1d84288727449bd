/*
 * Plays a card battle reached from the map, runs the five-damage sequence and rings the bell. It
 * then checks the run's lives, cause of death and active scene. With two lives the run returns to
 * the map with one left; with one life it ends in the Part1_Sanctum scene.
 */
using DiskCardGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class LostBattleTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public LostBattleTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

        [Theory]
        [InlineData(2, false)]
        [InlineData(1, true)]
        public void ALostBattleBlowsOutACandleAndTheLastOneEndsTheRunInTheSanctum(int lives, bool dead)
        {
            RunState.Run.playerLives = lives;
            TableScene table = TableScene.Build();
            table.RunUntilBackOnMap();
            // The first card battle node on the map is started, and the test waits until the
            // player can act before dealing damage.
            table.StartNode(RunState.Run.map.nodeData.Find(n => n is CardBattleNodeData));
            Tests.Bosses.BossTable.Until(() => table.Battle.PlayerCanAct);

            table.Battle.Run(LifeManager.Instance.ShowDamageSequence(5, 5, true));
            table.Battle.RingBell();
            // Either end state stops the click-through: the Sanctum scene, or the map fully
            // unrolled with a life already taken. A run with the wrong outcome therefore still
            // stops at one of them.
            TableScene.RunClickingThrough(() => SceneManager.GetActiveScene().name == "Part1_Sanctum" || (RunState.Run.playerLives < lives && table.Flow.CurrentGameState == GameState.Map && table.Map.FullyUnrolled), 6000);
            // Engine errors are written to the test output before the assertions, so a failing run
            // shows them.
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            Assert.Equal(dead, SceneManager.GetActiveScene().name == "Part1_Sanctum");
            Assert.Equal(dead, table.Flow.CurrentGameState != GameState.Map);
            Assert.Equal(lives - 1, RunState.Run.playerLives);
            Assert.Equal(dead, RunState.Run.causeOfDeath != null);
            AssertNoEngineErrors();
        }
    }
}
