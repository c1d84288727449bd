namespace DiskCardGame
{
	/// <summary>
	/// The prospector's boulders: the player breaks one open with a pickaxe for what is inside.
	/// </summary>
	public class BoulderChoiceNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_BoulderChoice";
			}
		}
	}
}
