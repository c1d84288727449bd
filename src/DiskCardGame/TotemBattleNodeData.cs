namespace DiskCardGame
{
	/// <summary>
	/// A battle against an opponent with a totem. The generator makes the second battle of a row
	/// one of these.
	/// </summary>
	public class TotemBattleNodeData : CardBattleNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_TotemBattle";
			}
		}
	}
}
