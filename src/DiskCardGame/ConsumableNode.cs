/*
 * Graph node naming a consumable item, satisfied by its prerequisites alone.
 */
namespace DiskCardGame
{
	public class ConsumableNode : ConceptNode
	{
		public ConsumableItemData item;
	}
}
