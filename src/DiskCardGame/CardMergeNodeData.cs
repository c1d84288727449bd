using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// A node where one card is sacrificed to pass its sigils to another. Offered only once the
	/// CardMerging mechanic is unlocked, and forced into the map until the player has learned it.
	/// </summary>
	public class CardMergeNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_CardMerge";
			}
		}

		public override bool MapGenerationPrequisitesMet(int gridY, List<NodeData> previousNodes)
		{
			return ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.CardMerging);
		}

		/// <summary>
		/// Forced at most once a map: not once an earlier row already holds this node type.
		/// </summary>
		public override bool ForceMapGeneration(int gridY, List<NodeData> previousNodes)
		{
			return this.MapGenerationPrequisitesMet(gridY, previousNodes) && !ProgressionData.LearnedMechanic(MechanicsConcept.CardMerging) && !previousNodes.Exists((NodeData x) => x is CardMergeNodeData);
		}
	}
}
