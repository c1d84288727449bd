/*
 * Graph node that is satisfied once its mechanic is learned and its prerequisites are met.
 */
using XNode;

namespace DiskCardGame
{
    [Node.NodeTint("#9E2630")]
	public class MechanicNode : ConceptNode
	{
		public MechanicsConcept mechanic;

		public override bool IsSatisfied()
		{
			return ProgressionData.LearnedMechanic(mechanic) && base.IsSatisfied();
		}
	}
}
