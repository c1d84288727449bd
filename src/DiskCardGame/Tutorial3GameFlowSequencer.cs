using System.Collections;

namespace DiskCardGame
{
    /// <summary>
    /// Flow for the third tutorial run, which is completed once the player has no lives left.
    /// </summary>
    public class Tutorial3GameFlowSequencer : SpecialGameFlowSequencer
    {
        public override IEnumerator CandleBlownOut()
        {
            if (RunState.Run.playerLives == 0)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.TutorialRun3Completed, false, true);
            }
            yield break;
        }
    }
}
