/*
 * Runs the cabin finale from a post-tutorial run with leshyBossBattle set. The table scene is
 * built with a first-person rig and an item holder, and six seconds later the flow's special
 * sequencer must be the finale one. Returning to the board starts the Leshy boss at difficulty 20,
 * and the loop takes its lives down to 0 with draws between hits. The game then goes silent, the
 * post-battle node is a victory feast and the tutorial run counts as completed. Dispose restores
 * the listener volume that the test leaves at 0.
 */
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class LeshyFinaleTests : EngineTest
    {
        [Fact]
        public void BeatingLeshyBlacksOutTheCabinQueuesTheFeastAndSilencesTheGame()
        {
            MapTravelTests.StartPostTutorialRun();
            RunState.Run.leshyBossBattle = true;
            BossTable.LearnAllMechanics();
            TableScene scene = TableScene.Build(s =>
            {
                s.Battle.BuildFirstPersonRig();
                FirstPersonItemHolder holder = Object.FindObjectOfType<FirstPersonController>().gameObject.AddComponent<FirstPersonItemHolder>();
                BattleScene.SetField(holder, "heldItemParent", holder.transform);
            });
            BattleScene battle = scene.Battle;
            EngineHost.RunSeconds(6f);
            Assert.IsType<FinaleGameFlowSequencer>(scene.Flow.SpecialSequencer);

            Singleton<ExplorableAreaManager>.Instance.TryReturnToBoard();
            BossTable.Until(() => battle.Turns.Opponent is LeshyBossOpponent && battle.PlayerCanAct);
            Assert.Equal(20, battle.Turns.Opponent.Difficulty);
            for (int life = 2; life >= 0; life--)
            {
                new BossTable { Scene = battle }.DamageOpponent();
                int lives = life;
                // For the last hit lives is 0, so the wait needs only NumLives == 0.
                BossTable.Until(() => battle.Turns.Opponent.NumLives == lives && (battle.Turns.IsPlayerDrawPhase || battle.Turns.GameEnded || lives == 0));
                if (lives > 0)
                {
                    // Draws from the side pile once the main pile is empty.
                    battle.DrawFrom(battle.Pile.NumCards > 0 ? battle.Pile : battle.SidePile);
                }
            }
            BossTable.Until(() => AudioListener.volume == 0f);

            // PostBattleSpecialNode is non-public, so it is read through its getter by reflection.
            Assert.IsType<VictoryFeastNodeData>(typeof(TurnManager).GetProperty("PostBattleSpecialNode").GetGetMethod(true).Invoke(battle.Turns, null));
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted));
            AssertNoEngineErrors();
        }

        public override void Dispose()
        {
            // AudioListener.volume is static, so it is put back to 1 before base cleanup;
            // otherwise it would stay at 0 after this test.
            AudioListener.volume = 1f;
            base.Dispose();
        }
    }
}
