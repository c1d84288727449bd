using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// The trapper's shop, where pelts are bought with teeth. Offered only once the BuyingPelts
	/// mechanic is unlocked, and forced into the map until the player has learned it.
	/// </summary>
	public class BuyPeltsNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_BuyPelts";
			}
		}

		public override bool MapGenerationPrequisitesMet(int gridY, List<NodeData> previousNodes)
		{
			return ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.BuyingPelts);
		}

		/// <summary>
		/// Forced at most once a map: not once an earlier row already holds this node type.
		/// </summary>
		public override bool ForceMapGeneration(int gridY, List<NodeData> previousNodes)
		{
			return this.MapGenerationPrequisitesMet(gridY, previousNodes) && !ProgressionData.LearnedMechanic(MechanicsConcept.BuyingPelts) && !previousNodes.Exists((NodeData x) => x is BuyPeltsNodeData);
		}
	}
}
