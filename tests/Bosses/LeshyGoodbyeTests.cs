/*
 * Plays Leshy's goodbye battle. Start sets Part3Completed and gives a deck of twenty Squirrels. It
 * builds the table with a rule book, a hidden command line and an arm model under Leshy's left
 * arm. It then starts the first node of the LeshyGoodbyeNodes authored map and waits for the
 * player's turn. The test tips the scales, passes turns until the arm offers a handshake on turn
 * twelve, clicks the hand, and expects finale_magnificus with FinaleCabinCompleted set.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Bosses
{
    public class LeshyGoodbyeTests : EngineTest
    {
        /// <summary>
        /// The cabin table after the last act, with the rule book and the terminal text the
        /// goodbye ends on; the battle starts as the goodbye run's first node.
        /// </summary>
        private static BossTable Start(out GameObject terminal)
        {
            // Captured by the build callback and copied to the out parameter after Build returns.
            // If the callback had not run by then, terminal would be null.
            GameObject commandLine = null;
            StoryEventsData.SetEventCompleted(StoryEvent.Part3Completed, false, false);
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck(Enumerable.Repeat("Squirrel", 20).ToArray());
            BossTable table = BossTable.Build(t =>
            {
                RuleBookController book = Wire(BattleScene.Obj("RuleBook").AddComponent<RuleBookController>());
                Set(book, "bookInfo", new RuleBookInfo { pageRanges = new List<PageRangeInfo>() });
                GameObject tableBook = BattleScene.Obj("TableRuleBook");
                Set(tableBook.AddComponent<TableRuleBook>(), "anim", tableBook.AddComponent<Animator>());
                commandLine = BattleScene.Obj("CommandLine", Object.FindObjectOfType<UIManager>().transform);
                CommandLineTextDisplayer text = commandLine.AddComponent<CommandLineTextDisplayer>();
                Set(text, "pixelTexts", new List<GBC.PixelText> { Wire(BattleScene.Obj("Line", commandLine.transform).AddComponent<GBC.PixelText>()) });
                Set(text, "playSegmentOnStart", Resources.Load<CommandLineTextSegment>("Data/CommandLineText/CommandLine_NewGame"));
                commandLine.SetActive(false);
                BattleScene.Obj("ArmModel", t.Leshy.LeftArm.transform).AddComponent<MeshRenderer>();
            });
            terminal = commandLine;
            // The first node of the first row is cast to CardBattleNodeData; any other node type
            // there makes the cast throw.
            CardBattleNodeData node = (CardBattleNodeData)ResourceBank.Get<PredefinedNodes>("Data/AuthoredMapData/LeshyGoodbyeNodes").nodeRows[0][0];
            table.Scene.StartBattle(node, false);
            BossTable.Until(() => table.Scene.PlayerCanAct);
            return table;
        }

        [Fact]
        public void TippingTheScalesDeletesThemAndTurnTwelveEndsWithAHandshakeAndTheNextScene()
        {
            BossTable table = Start(out GameObject terminal);
            BattleScene scene = table.Scene;
            Assert.Equal(5, scene.Turns.Opponent.Difficulty);
            // Held as a Component so the wait can use Unity's == null, which becomes true once the
            // scales object is destroyed.
            Component scales = scene.Scales;

            // The Grizzly goes into a slot facing nothing and targeted by no queued card. Once it
            // tips the scales, they are deleted, the balance reads 0 and Leshy has one life left,
            // but the game does not end.
            scene.PutCard("Grizzly", scene.PlayerSlots.Find(s => s.opposingSlot.Card == null && !scene.Turns.Opponent.QueuedSlots.Contains(s.opposingSlot)));
            scene.RingBell();
            BossTable.Until(() => scales == null && scene.Turns.IsPlayerDrawPhase);
            Assert.Null(scene.Life.Scales);
            Assert.Equal(0, scene.Life.Balance);
            Assert.Equal(1, scene.Turns.Opponent.NumLives);
            Assert.False(scene.Turns.GameEnded);

            // Reads the left arm's private hand. The click waits until the hand is enabled, its
            // collider is on and the arm is active in the hierarchy.
            MainInputInteractable hand = Get<MainInputInteractable>(table.Leshy.LeftArm, "hand");
            Animator arm = table.Leshy.LeftArm.GetComponent<Animator>();
            table.PassTurnsUntil(() => arm.CurrentStateName == "handshake_offer", 12);
            BossTable.Until(() => hand.Enabled && hand.GetComponent<Collider>().enabled && table.Leshy.LeftArm.gameObject.activeInHierarchy);
            Assert.Equal(12, scene.Turns.TurnNumber);
            scene.Click(hand);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "finale_magnificus", 6000));
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.FinaleCabinCompleted));
            AssertNoEngineErrors();
        }
    }
}
