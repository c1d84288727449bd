using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// The mycologists, who merge two copies of a card into one. Offered only once the
	/// DuplicateMerge mechanic is unlocked, and forced into the map until the player has learned
	/// it.
	/// </summary>
	public class DuplicateMergeNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_DuplicateMerge";
			}
		}

		public override bool MapGenerationPrequisitesMet(int gridY, List<NodeData> previousNodes)
		{
			return ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.DuplicateMerge);
		}

		/// <summary>
		/// Forced at most once a map: not once an earlier row already holds this node type.
		/// </summary>
		public override bool ForceMapGeneration(int gridY, List<NodeData> previousNodes)
		{
			return this.MapGenerationPrequisitesMet(gridY, previousNodes) && !ProgressionData.LearnedMechanic(MechanicsConcept.DuplicateMerge) && !previousNodes.Exists((NodeData x) => x is DuplicateMergeNodeData);
		}
	}
}
