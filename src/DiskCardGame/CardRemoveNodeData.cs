namespace DiskCardGame
{
	/// <summary>
	/// A node where a card is taken out of the deck.
	/// </summary>
	public class CardRemoveNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_CardRemove";
			}
		}
	}
}
