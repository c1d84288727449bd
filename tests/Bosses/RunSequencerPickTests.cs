using System;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class RunSequencerPickTests : EngineTest
    {
        /// <summary>
        /// The game flow manager's pick of the run's scripted flow, by story progress: the goodbye
        /// after the last act, then a pending finale, then the three tutorial runs in turn.
        /// </summary>
        [Theory]
        [InlineData(3, true, true, typeof(LeshyGoodbyeGameFlowSequencer))]
        [InlineData(2, true, false, typeof(FinaleGameFlowSequencer))]
        [InlineData(0, false, false, typeof(TutorialGameFlowSequencer))]
        [InlineData(1, false, false, typeof(Tutorial2GameFlowSequencer))]
        [InlineData(2, false, false, typeof(Tutorial3GameFlowSequencer))]
        [InlineData(3, false, false, null)]
        public void TheRunsFlowIsPickedGoodbyeFinaleThenTheTutorials(int tutorialsDone, bool leshyBattle, bool part3Done, Type expected)
        {
            StoryEvent[] tutorials = { StoryEvent.TutorialRunCompleted, StoryEvent.TutorialRun2Completed, StoryEvent.TutorialRun3Completed };
            for (int i = 0; i < tutorialsDone; i++)
            {
                StoryEventsData.SetEventCompleted(tutorials[i], false, false);
            }
            if (part3Done)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.Part3Completed, false, false);
            }
            RunState.Run.leshyBossBattle = leshyBattle;
            GameObject flow = new GameObject("GameFlowManager");

            SpecialGameFlowSequencer picked = SpecialGameFlowSequencer.AddSequencerComponentForRun(flow);

            Assert.Equal(expected, picked == null ? null : picked.GetType());
        }
    }
}
