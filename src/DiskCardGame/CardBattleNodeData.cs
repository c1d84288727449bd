/*
 * Map node data for a card battle: difficulty, optional special battle id, blueprint and start
 * conditions, with a fixed prefab path.
 */
using System.Collections.Generic;

namespace DiskCardGame
{
	public class CardBattleNodeData : NodeData
	{
		public int difficulty;

		public string specialBattleId;

		public EncounterBlueprintData blueprint;

		public List<EncounterData.StartCondition> PredefinedStartConditions { get; set; }

		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_CardBattle";
			}
		}
	}
}
