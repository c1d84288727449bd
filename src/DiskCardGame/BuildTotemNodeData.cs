using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// The woodcarver, where a totem is carved from a top and a bottom piece. Offered only once the
	/// BuildingTotems mechanic is unlocked, and forced into the map until the player has learned
	/// it.
	/// </summary>
	public class BuildTotemNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_BuildTotem";
			}
		}

		public override bool MapGenerationPrequisitesMet(int gridY, List<NodeData> previousNodes)
		{
			return ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.BuildingTotems);
		}

		/// <summary>
		/// Forced at most once a map: not once an earlier row already holds this node type.
		/// </summary>
		public override bool ForceMapGeneration(int gridY, List<NodeData> previousNodes)
		{
			return this.MapGenerationPrequisitesMet(gridY, previousNodes) && !ProgressionData.LearnedMechanic(MechanicsConcept.BuildingTotems) && !previousNodes.Exists((NodeData x) => x is BuildTotemNodeData);
		}
	}
}
