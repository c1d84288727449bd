using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// The cave trial: cards drawn from the deck must pass a test to earn a card. Offered only once
	/// the DeckTrial mechanic is unlocked, and forced into the map until the player has learned it.
	/// </summary>
	public class DeckTrialNodeData : SpecialNodeData
	{
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_DeckTrial";
			}
		}

		public override bool MapGenerationPrequisitesMet(int gridY, List<NodeData> previousNodes)
		{
			return ConceptProgressionTree.Tree.MechanicUnlocked(MechanicsConcept.DeckTrial);
		}

		/// <summary>
		/// Forced at most once a map: not once an earlier row already holds this node type.
		/// </summary>
		public override bool ForceMapGeneration(int gridY, List<NodeData> previousNodes)
		{
			return this.MapGenerationPrequisitesMet(gridY, previousNodes) && !ProgressionData.LearnedMechanic(MechanicsConcept.DeckTrial) && !previousNodes.Exists((NodeData x) => x is DeckTrialNodeData);
		}
	}
}
