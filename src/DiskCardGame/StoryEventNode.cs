/*
 * Graph node that is satisfied once its story event is completed and its prerequisites are met.
 */
using XNode;

namespace DiskCardGame
{
	[Node.NodeTint("#000000")]
	public class StoryEventNode : ConceptNode
	{
		public StoryEvent storyEvent;

		public override bool IsSatisfied()
		{
			return StoryEventsData.EventCompleted(storyEvent) && base.IsSatisfied();
		}
	}
}
