namespace DiskCardGame
{
	/// <summary>
	/// The battle against a region's boss, always the last node of a map.
	/// </summary>
	public class BossBattleNodeData : CardBattleNodeData
	{
		public Opponent.Type bossType;

		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_BossBattle";
			}
		}
	}
}
