namespace DiskCardGame
{
	/// <summary>
	/// A node where a card's attack or health is raised.
	/// </summary>
	public class CardStatBoostNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_CardStatBoost";
			}
		}
	}
}
