using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// A node that hands out consumable items. Offered only once the GainConsumables mechanic is
	/// unlocked, and forced into the map until the player has learned it.
	/// </summary>
	public class GainConsumablesNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_GainConsumables";
			}
		}

		public override bool MapGenerationPrequisitesMet(int gridY, List<NodeData> previousNodes)
		{
			return ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.GainConsumables);
		}

		/// <summary>
		/// Forced at most once a map: not once an earlier row already holds this node type.
		/// </summary>
		public override bool ForceMapGeneration(int gridY, List<NodeData> previousNodes)
		{
			return this.MapGenerationPrequisitesMet(gridY, previousNodes) && !ProgressionData.LearnedMechanic(MechanicsConcept.GainConsumables) && !previousNodes.Exists((NodeData x) => x is GainConsumablesNodeData);
		}
	}
}
