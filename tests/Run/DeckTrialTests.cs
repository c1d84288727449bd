/*
 * Plays a deck trial node in the table scene with all three offered trials set to one type and
 * threshold. The final deck size tells whether the drawn cards passed. Each test sets a three-card
 * deck, so a passed trial whose reward is taken leaves four. RunTrial clicks through the whole
 * node, prints and asserts engine errors, and only then reports the outcome.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class DeckTrialTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public DeckTrialTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

        /// <summary>
        /// Runs a cave trial whose three offered trials are all of one type and threshold, as the
        /// scene lists them; returns whether a reward was offered (and took the first one).
        /// </summary>
        private bool RunTrial(DeckTrialSequencer.Trial.Type type, int threshold)
        {
            TableScene scene = TableScene.Build(s =>
            {
                List<DeckTrialSequencer.Trial> trials = new List<DeckTrialSequencer.Trial>();
                for (int i = 0; i < 3; i++)
                {
                    // Three identical trials make the pick irrelevant, because the same type and
                    // threshold are judged whichever one is chosen.
                    trials.Add(new DeckTrialSequencer.Trial { type = type, threshold = threshold, cardTexture = new Texture2D(), description = "A trial." });
                }
                TableScene.Set(s.Trial, "trials", trials);
            });
            scene.RunUntilBackOnMap();
            scene.StartNode(new DeckTrialNodeData());
            // RunClickingThrough keeps advancing the engine until its predicate holds; here it
            // waits until all three trial cards can be clicked.
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(scene.TrialCards).Count == 3);
            SelectableCard trial = TableScene.EnabledCards(scene.TrialCards)[1];
            // The first click selects the trial. Its text is then read through, and a second click
            // on the same card plays it.
            scene.Click(trial);
            EngineHost.RunFrames(30);
            TableScene.RunClickingThrough(() => !scene.Battle.Text.Displaying, 600);
            EngineHost.RunFrames(30);
            scene.Click(trial);
            // A pass shows reward cards, which are enabled trial cards carrying card info;
            // reaching the map first means the trial failed.
            bool rewarded = TableScene.RunClickingThrough(() => TableScene.EnabledCards(scene.TrialCards).Exists(c => c.Info != null) || scene.Flow.CurrentGameState == GameState.Map);
            if (scene.Flow.CurrentGameState != GameState.Map)
            {
                // On a pass, the first reward is clicked twice with a short wait between the
                // clicks, and that takes it.
                SelectableCard reward = TableScene.EnabledCards(scene.TrialCards)[0];
                scene.Click(reward);
                EngineHost.RunFrames(20);
                scene.Click(reward);
            }
            TableScene.RunClickingThrough(() => scene.Flow.CurrentGameState == GameState.Map && !scene.Flow.Transitioning && scene.Map.FullyUnrolled);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());
            AssertNoEngineErrors();
            // Seeing rewards is not enough; the deck must also have grown from three to four.
            return rewarded && RunState.DeckList.Count == 4;
        }

        [Fact]
        public void PassingTheTrialAddsOneOfThreeRewardCardsToTheDeck()
        {
            BattleScene.SetDeck("Wolf", "Wolf", "Wolf");

            Assert.True(RunTrial(DeckTrialSequencer.Trial.Type.Power, 9));
            Assert.Equal(4, RunState.DeckList.Count);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.DeckTrial));
        }

        /// <summary>
        /// The same deck passes Kin at threshold 0 and fails at 1, and three wolves pass Power 9 in
        /// the test above but fail Power 10. So a trial passes when the summed value is equal to or
        /// greater than the threshold.
        /// </summary>
        [Theory]
        [InlineData(DeckTrialSequencer.Trial.Type.Power, 10, "Wolf,Wolf,Wolf", false)]
        [InlineData(DeckTrialSequencer.Trial.Type.Health, 10, "Wolf,Wolf,Snapper", true)]
        [InlineData(DeckTrialSequencer.Trial.Type.Kin, 99, "Wolf,Bloodhound,Stoat", true)]
        [InlineData(DeckTrialSequencer.Trial.Type.Kin, 0, "Stoat,Snapper,Hawk", true)]
        [InlineData(DeckTrialSequencer.Trial.Type.Kin, 1, "Stoat,Snapper,Hawk", false)]
        [InlineData(DeckTrialSequencer.Trial.Type.The_Winged, 1, "Hawk,Stoat,Wolf", true)]
        public void TheDrawnCardsPassWhenTheirSummedValueReachesTheThreshold(DeckTrialSequencer.Trial.Type type, int threshold, string deck, bool passed)
        {
            BattleScene.SetDeck(deck.Split(','));

            Assert.Equal(passed, RunTrial(type, threshold));
        }
    }
}
