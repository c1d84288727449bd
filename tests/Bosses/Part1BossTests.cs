/*
 * Plays the Part 1 bosses on the boss table from the start of the battle to a win. StartBoss marks
 * every mechanic as learned, gives the player a deck of five Squirrels, builds the table and
 * starts the battle from the node its delegate returns. It then waits until the player can act.
 * The Prospector test checks the opening board, the candle and skull after the first lost life,
 * the golden pelt in phase two, the refilled lives and the rare card reward. The Angler test takes
 * the boss from the map's end node and plays through its second phase to the recorded win.
 */
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class Part1BossTests : EngineTest
    {
        /// <summary>
        /// The node comes from a delegate that is called only after the table is built, so a
        /// delegate can change the run first, as the Angler test does by moving to the next region.
        /// </summary>
        private BossTable StartBoss(System.Func<CardBattleNodeData> node)
        {
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel");
            BossTable table = BossTable.Build();
            table.Scene.StartBattle(node(), false);
            BossTable.Until(() => table.Scene.PlayerCanAct);
            return table;
        }

        [Fact]
        public void ProspectorSnuffsACandleLosesALifeToPhaseTwoAndRefillsLivesWhenBeaten()
        {
            BossTable table = StartBoss(() => BossTable.BossNode(Opponent.Type.ProspectorBoss));
            BattleScene scene = table.Scene;

            // The player starts with one life, and the Prospector's Smoke card in hand and Boulder
            // in slot 3 belong to his opening.
            Assert.Equal(1, RunState.Run.playerLives);
            Assert.NotNull(scene.HandCard("Smoke"));
            Assert.Equal("Boulder", scene.PlayerSlots[3].Card.Info.name);
            Assert.Equal(2, scene.Turns.Opponent.NumLives);

            scene.PutCard("Grizzly", scene.PlayerSlots[0]);
            scene.RingBell();
            // The Grizzly's attack takes one of the boss's two lives; the wait stops at the
            // player's next draw phase in phase two.
            BossTable.Until(() => scene.Turns.Opponent.NumLives == 1 && scene.Turns.IsPlayerDrawPhase);
            BossSkull skull = scene.Turns.Opponent.GetComponentInChildren<BossSkull>();
            // After one lost life the skull light is at intensity 2 and the second candle's smoke
            // object is active.
            Assert.Equal(2f, skull.Light.intensity);
            Assert.True(Get<System.Collections.Generic.List<GameObject>>(skull, "candleSmoke")[1].activeSelf);
            scene.DrawFrom(scene.Pile);
            Assert.Equal("PeltGolden", scene.PlayerSlots[0].Card.Info.name);

            scene.PutCard("Grizzly", scene.PlayerSlots[1]);
            scene.RingBell();
            BossTable.Until(() => scene.Turns.GameEnded);

            Assert.True(scene.Turns.PlayerWon);
            // Winning the boss fight restores the player's lives to the run's maximum.
            Assert.Equal(RunState.Run.maxPlayerLives, RunState.Run.playerLives);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.ProspectorDefeated));
            // PostBattleSpecialNode is not public, so its getter is fetched with
            // GetGetMethod(true) and invoked on the turn manager.
            Assert.IsType<ChooseRareCardNodeData>(typeof(TurnManager).GetProperty("PostBattleSpecialNode").GetGetMethod(true).Invoke(scene.Turns, null));
            Assert.Null(Object.FindObjectOfType<BossSkull>());
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheAnglerFoughtFromItsMapNodeGoesThroughItsSecondPhaseToARecordedWin()
        {
            BossTable table = StartBoss(() =>
            {
                // The map is advanced a region here, inside the delegate, so that its end node is
                // the Angler's boss node.
                RunState.Run.NextRegion();
                BossBattleNodeData node = (BossBattleNodeData)RunState.Run.map.EndNode;
                Assert.Equal(Opponent.Type.AnglerBoss, node.bossType);
                return node;
            });
            BattleScene scene = table.Scene;

            scene.PutCard("Grizzly", scene.PlayerSlots[0]);
            scene.RingBell();
            BossTable.Until(() => scene.Turns.Opponent.NumLives == 1 && scene.Turns.IsPlayerDrawPhase);
            scene.DrawFrom(scene.Pile);
            BossTable.Until(() => scene.PlayerCanAct);

            scene.PutCard("Grizzly", scene.PlayerSlots[1]);
            scene.PutCard("Grizzly", scene.PlayerSlots[2]);
            scene.PutCard("Grizzly", scene.PlayerSlots[3]);
            // With four Grizzlies on the board, turns are passed until the game ends.
            table.PassTurnsUntil(() => scene.Turns.GameEnded);

            Assert.True(scene.Turns.PlayerWon);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.AnglerDefeated));
            AssertNoEngineErrors();
        }
    }
}
