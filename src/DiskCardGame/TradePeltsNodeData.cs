using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// The trader, who takes pelts for cards. Offered only once the TradingPelts mechanic is
	/// unlocked, and forced into the map until the player has learned it.
	/// </summary>
	public class TradePeltsNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_TradePelts";
			}
		}

		public override bool MapGenerationPrequisitesMet(int gridY, List<NodeData> previousNodes)
		{
			return ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.TradingPelts);
		}

		/// <summary>
		/// Forced at most once a map: not once an earlier row already holds this node type.
		/// </summary>
		public override bool ForceMapGeneration(int gridY, List<NodeData> previousNodes)
		{
			return this.MapGenerationPrequisitesMet(gridY, previousNodes) && !ProgressionData.LearnedMechanic(MechanicsConcept.TradingPelts) && !previousNodes.Exists((NodeData x) => x is TradePeltsNodeData);
		}
	}
}
