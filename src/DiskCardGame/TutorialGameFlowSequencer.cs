using System.Collections;

namespace DiskCardGame
{
    /// <summary>
    /// Flow for the first tutorial run: the map opens on the first tutorial battle, and the run is
    /// completed once the player has no lives left.
    /// </summary>
    public class TutorialGameFlowSequencer : SpecialGameFlowSequencer
    {
        public override bool StartFirstNodeImmediately
        {
            get
            {
                return !StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted);
            }
        }

        /// <summary>
        /// Only the map made before the first tutorial battle is won starts with that battle.
        /// </summary>
        public override PredefinedNodes GetPredefinedMapNodes()
        {
            if (!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
            {
                return this.LoadMapNodes("Tutorial1Nodes");
            }
            return null;
        }

        public override IEnumerator CandleBlownOut()
        {
            if (RunState.Run.playerLives == 0)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.TutorialRunCompleted, false, true);
            }
            yield break;
        }
    }
}
