/*
 * Runs the authored tutorial battles from their map data and checks the prompts, starting boards
 * and story or ability progress each one produces. StartTutorialNode loads the first node of a
 * named authored map and starts it as a battle on a table with the talking cards added. The first
 * tutorial walks through the Squirrel, Stoat and bell prompts, then ends in a win that marks the
 * basic tutorial done. The second, started after the first tutorial run is done, opens on an
 * ambush board and teaches Evolve after the first bell and Flying after the second.
 */
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using Tests.Sigils;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class TutorialBattleTests : EngineTest
    {
        /// <summary>
        /// The first node of a tutorial run's authored map, started as arriving at it does.
        /// </summary>
        private static BattleScene StartTutorialNode(string nodes, bool newRun = true)
        {
            // When newRun is true, the run is reset and the deck is rebuilt from the run's deck
            // list by card name. When it is false, the deck the caller already set is kept.
            if (newRun)
            {
                RunState.Run.Initialize();
                BattleScene.SetDeck(RunState.DeckList.ConvertAll(c => c.name).ToArray());
            }
            BossTable table = BossTable.Build(t => t.AddTalkingCards());
            // nodeRows[0][0] is the first node of the first row; the cast throws if that node is
            // not a card battle node.
            CardBattleNodeData node = (CardBattleNodeData)ResourceBank.Get<PredefinedNodes>("Data/AuthoredMapData/" + nodes).nodeRows[0][0];
            table.Scene.StartBattle(node, false);
            return table.Scene;
        }

        [Fact]
        public void FirstTutorialBattlePromptsSquirrelStoatAndBellThenMarksTheTutorialDone()
        {
            BattleScene scene = StartTutorialNode("Tutorial1Nodes");
            // Waits for both the Squirrel prompt and the player being able to act.
            BossTable.Until(() => BossTable.ShownText() == "PLAY THE SQUIRREL CARD." && scene.PlayerCanAct);

            Assert.IsType<Tutorial1BattleSequencer>(scene.Turns.SpecialSequencer);
            // Checks the first four cards of the hand in order. GetRange throws if the hand holds
            // fewer than four cards.
            Assert.Equal(new[] { "Squirrel", "Stoat_Talking", "Wolf", "Wolf" }, scene.Hand.CardsInHand.ConvertAll(c => c.Info.name).GetRange(0, 4).ToArray());
            Assert.IsType<NoPlayQueueOpponent>(scene.Turns.Opponent);

            scene.PlayFromHand(scene.HandCard("Squirrel"), scene.PlayerSlots[1]);
            BossTable.Until(() => BossTable.ShownText() == "NOW PLAY YOUR STOAT." && scene.PlayerCanAct);
            // The second slot argument is lane 1 again, the same lane the Squirrel holds, and the
            // Stoat is expected to end up there.
            scene.PlayFromHand(scene.HandCard("Stoat_Talking"), scene.PlayerSlots[1], scene.PlayerSlots[1]);
            Assert.Equal("Stoat_Talking", scene.PlayerSlots[1].Card.Info.name);
            // DownArrow is tapped only when the view is not the default one, before waiting for
            // the bell prompt.
            if (scene.Views.CurrentView != View.Default)
            {
                Input.TapKey(KeyCode.DownArrow);
            }
            BossTable.Until(() => BossTable.ShownText().StartsWith("RING THE BELL"));
            scene.RingBell();
            BossTable.Until(() => scene.Turns.IsPlayerDrawPhase);
            // After drawing from the side pile, a damage sequence of 5 and 5 with false is run,
            // and the test then expects the game to end in a player win.
            scene.DrawFrom(scene.SidePile);
            scene.Run(Singleton<LifeManager>.Instance.ShowDamageSequence(5, 5, false));
            BossTable.Until(() => scene.Turns.GameEnded);

            Assert.True(scene.Turns.PlayerWon);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted));
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void SecondTutorialBattleAmbushesOnTerrainAndTeachesEvolveThenFlying()
        {
            // Before the battle, the first tutorial run is marked done, the opponent queue and
            // ending turn are marked learned, and a five-card deck is set.
            StoryEventsData.SetEventCompleted(StoryEvent.TutorialRunCompleted, false, false);
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            ProgressionData.SetMechanicLearned(MechanicsConcept.EndingTurn);
            BattleScene.SetDeck("Stoat", "Wolf", "Wolf", "Snapper", "Bloodhound");
            // Passing false keeps the deck set just above instead of a fresh run's deck.
            BattleScene scene = StartTutorialNode("Tutorial2Nodes", false);
            BossTable.Until(() => scene.PlayerCanAct);

            // The ambush board puts Stumps in opponent lanes 0 and 2 and a Boulder in player lane
            // 1.
            Assert.Equal(new[] { "Stump", null, "Stump", null }, scene.OpponentSlots.ConvertAll(s => s.Card == null ? null : s.Card.Info.name));
            Assert.Equal("Boulder", scene.PlayerSlots[1].Card.Info.name);
            Assert.Contains(scene.Hand.CardsInHand, c => c.Info.name == "Bloodhound");
            // Evolve starts unlearned, so the assert after the first bell shows that this battle
            // teaches it.
            Assert.False(ProgressionData.LearnedAbility(Ability.Evolve));

            scene.RingBell();
            BossTable.Until(() => scene.Turns.IsPlayerDrawPhase);
            Assert.True(ProgressionData.LearnedAbility(Ability.Evolve));
            scene.DrawFrom(scene.SidePile);
            scene.RingBell();
            // Either state ends the wait, because the second turn may already finish the battle.
            BossTable.Until(() => scene.Turns.IsPlayerDrawPhase || scene.Turns.GameEnded);

            Assert.True(ProgressionData.LearnedAbility(Ability.Flying));
            AssertNoEngineErrors();
        }
    }
}
