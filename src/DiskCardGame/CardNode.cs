/*
 * Graph node that is satisfied once its card is learned and its prerequisites are met.
 */
using XNode;

namespace DiskCardGame
{
	[Node.NodeTint("#68B274")]
	public class CardNode : ConceptNode
	{
		public CardInfo card;

		public override bool IsSatisfied()
		{
			return ProgressionData.LearnedCard(card) && base.IsSatisfied();
		}
	}
}
