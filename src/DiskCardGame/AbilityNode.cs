/*
 * Graph node that is satisfied once its non-zero ability is learned and its prerequisites are met.
 */
using XNode;

namespace DiskCardGame
{
	[Node.NodeTint("#FBAA4E")]
	public class AbilityNode : ConceptNode
	{
		public Ability ability;

		public override bool IsSatisfied()
		{
			return ability != 0 && ProgressionData.LearnedAbility(ability) && base.IsSatisfied();
		}
	}
}
