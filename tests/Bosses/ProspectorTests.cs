/*
 * Drives a Prospector boss battle through the shared boss-table helpers and checks three things.
 * The first is which card heads the opponent's plan at each difficulty setting. The second is that
 * an attacking opponent Bloodhound shows its "GIT 'EM!" line exactly once over a whole lost
 * battle. The third is that a trailer build deals the talking Stoat, and the D key destroys the
 * stoat card object. Every test starts through Start, which marks all mechanics learned, sets a
 * five-Squirrel deck, builds the table and starts the Prospector boss node.
 */
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class ProspectorTests : EngineTest
    {
        /// <summary>
        /// With untilMainPhase false, the battle is started and returned at once, so the caller can
        /// wait on its own condition. The extra callback goes to BossTable.Build so the caller can
        /// add objects before the battle starts; the trailer test uses it to add the talking cards.
        /// </summary>
        private static BossTable Start(bool untilMainPhase = true, System.Action<BossTable> extra = null)
        {
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel");
            BossTable table = BossTable.Build(extra);
            table.Scene.StartBattle(BossTable.BossNode(Opponent.Type.ProspectorBoss), false);
            if (untilMainPhase)
            {
                // Blocks until the player can act, so every caller that keeps the default sees the
                // battle at its first main phase.
                BossTable.Until(() => table.Scene.PlayerCanAct);
            }
            return table;
        }

        /// <summary>
        /// The plan is built at difficulty 5 plus the run's modifier, one more until the tutorial
        /// run is done; the first card of the plan turns into a Bloodhound from difficulty 6.
        /// </summary>
        [Theory]
        [InlineData(false, 0, "Bloodhound")]
        [InlineData(true, 0, "Coyote")]
        [InlineData(true, 1, "Bloodhound")]
        public void DifficultyIsFivePlusModifierPlusOneBeforeTheTutorialRunIsDone(bool tutorialDone, int modifier, string firstCard)
        {
            // Worked cases: with the tutorial not done and modifier 0, difficulty is 5+0+1=6,
            // giving Bloodhound. With it done and modifier 0, difficulty is 5, giving Coyote. With
            // it done and modifier 1, difficulty is 6, giving Bloodhound again.
            if (tutorialDone)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.TutorialRunCompleted, false, true);
            }
            RunState.Run.difficultyModifier = modifier;
            BossTable table = Start();

            // Queue[0] is the first card of the opponent's queue as it stands at the first main
            // phase.
            Assert.Equal(firstCard, table.Scene.Turns.Opponent.Queue[0].Info.name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AnOpponentBloodhoundAttackingCallsGitEmOnce()
        {
            BossTable table = Start();
            BattleScene scene = table.Scene;
            // shown counts only the frames where the cry appears after some other text or none,
            // and lastText holds the previous frame's reading for that comparison.
            int shown = 0;
            string lastText = "";
            UnityEngine.UI.Text text = scene.Text.GetComponentInChildren<UnityEngine.UI.Text>(true);
            // Watch runs as a coroutine on the turn manager, so it samples the text once per frame
            // for as long as the battle runs.
            scene.Turns.StartCoroutine(Watch());
            // The condition is never true, so turns keep passing until the helper stops; the
            // asserts then require that the battle ended in the player's loss.
            table.PassTurnsUntil(() => false);

            Assert.True(scene.Turns.GameEnded);
            Assert.False(scene.Turns.PlayerWon);
            Assert.Equal(1, shown);
            AssertNoEngineErrors();

            System.Collections.IEnumerator Watch()
            {
                while (true)
                {
                    // A hidden text box reads as an empty string, so the same cry shown again
                    // after being hidden would count as a second showing.
                    string now = scene.Text.Displaying ? text.text : "";
                    if (now == "GIT 'EM!" && lastText != now)
                    {
                        shown++;
                    }
                    lastText = now;
                    yield return null;
                }
            }
        }

        [Fact]
        public void TrailerBuildDealsTheTalkingStoatAndKeyDDeletesTheStoatCard()
        {
            // The global trailer flag is set before Start, so the battle is built and started with
            // it on.
            ScriptDefines.SPECIAL_TRAILER_BUILD = true;
            // Passing false returns before the main phase, because this test waits instead for the
            // talking Stoat to reach the hand.
            BossTable table = Start(false, t => t.AddTalkingCards());
            BattleScene scene = table.Scene;
            GameObject stoat = null;
            // The object is made through EngineHost.Build and held so the test can later see
            // whether the D key destroyed it.
            EngineHost.Build(() => stoat = new GameObject("Card (Stoat)"));
            BossTable.Until(() => scene.HandCard("Stoat_Talking") != null);

            // Five seconds after the Stoat is dealt, the player still cannot act, and the stoat
            // card object still exists.
            EngineHost.RunSeconds(5f);
            Assert.False(scene.PlayerCanAct);
            Assert.True(stoat != null);
            Input.TapKey(KeyCode.D);
            EngineHost.RunFrames(3);

            // Unity's overloaded equality makes a destroyed object compare equal to null, which is
            // what this check relies on.
            Assert.True(stoat == null);
            AssertNoEngineErrors();
        }
    }
}
