/*
 * Plays the end of the wizard duel in the finale_magnificus scene, set up through the cabin helper
 * and the duel-scene helper from the Magnificus manager tests. Hit puts a Wolf of a chosen attack
 * in an open lane and rings the bell. The first hit of 200 leaves the wizard at 200 life with his
 * phase-two flag set. After a draw, a second hit of 200 takes him to 0, completes the finale story
 * event and wins the battle, and 3.5 seconds later the active scene is finale_redacted.
 */
using DiskCardGame;
using Tests.Battle;
using Tests.Explore;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class WizardDuelEndTests : EngineTest
    {
        /// <summary>
        /// A wolf of the given power in a lane the wizard leaves open, then the bell.
        /// </summary>
        private static void Hit(BattleScene scene, int power)
        {
            // The helper needs at least one empty opponent lane, because Find returns null when
            // every lane is filled. The Wolf goes in the player lane with the same index.
            CardSlot lane = scene.OpponentSlots.Find(x => x.Card == null);
            // The modification adds power minus 3 to attack, so the Wolf's total attack equals
            // power; for example, power 200 adds 197.
            scene.PutCard("Wolf", scene.PlayerSlots[lane.Index], i => i.Mods.Add(new CardModificationInfo(power - 3, 0)));
            scene.RingBell();
        }

        [Fact]
        public void AtHalfLifeTheWizardResistsAndAtNoLifeHisSceneEndsIntoTheRedactedOne()
        {
            BossTable.LearnAllMechanics();
            MagnificusGameFlowManager flow = null;
            BattleScene scene = Cabin.BuildOnTable("finale_magnificus", c =>
            {
                flow = MagnificusManagersTests.DuelScene(c.Battle);
                Set(c.Battle.Piles, "pilesView", View.WizardBattlePiles);
                // The battle's managers sit under the scene's card battle parent.
                c.Battle.Turns.transform.parent = Get<GameObject>(flow, "cardbattleParent").transform;
            }).Battle;
            flow.OnReachedBattlefield();
            // RunUntil reports whether the condition was met, so the assert fails if the player
            // cannot act within the 8000 limit.
            Assert.True(scene.RunUntil(() => scene.PlayerCanAct, 8000));
            MagnificusLifeManager life = MagnificusLifeManager.Instance;

            Hit(scene, 200);
            // Waits until the opponent's phase2 flag is set, the cursor accepts interaction and
            // the main pile can be drawn from, so the draw below is possible.
            Assert.True(scene.RunUntil(() => Get<bool>(scene.Turns.Opponent, "phase2") && !InteractionCursor.Instance.InteractionDisabled && scene.CanDrawFrom(scene.Pile), 8000));
            // The first 200-point hit leaves 200 of the wizard's 400 life.
            Assert.Equal(200, life.OpponentLife);
            scene.DrawFrom(scene.Pile);

            Hit(scene, 200);
            Assert.True(scene.RunUntil(() => Cabin.Done(StoryEvent.FinaleMagnificusCompleted), 60 * 90));
            Assert.Equal(0, life.OpponentLife);
            Assert.True(scene.Turns.PlayerWon);
            // 3.5 seconds are given for the scene change before the active scene name is read.
            EngineHost.RunSeconds(3.5f);
            Assert.Equal("finale_redacted", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }
    }
}
