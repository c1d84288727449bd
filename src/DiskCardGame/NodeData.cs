using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// One map node: its grid cell, the nodes it leads to in the next row and the prefab drawn for
	/// it. A plain NodeData is an empty stop, such as the first row of a map. Subclasses carry what
	/// their battle or event reads, and may refuse or insist on being generated.
	/// </summary>
	public class NodeData : MapElementData
	{
		public int gridX;

		public int gridY;

		public List<NodeData> connectedNodes = new List<NodeData>();

		/// <summary>
		/// Each node type has its own fixed prefab; a path given to SetPrefabPath is ignored.
		/// </summary>
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_Empty";
			}
		}

		/// <summary>
		/// Whether this node type may be placed in row gridY, given the nodes of the earlier rows.
		/// </summary>
		public virtual bool MapGenerationPrequisitesMet(int gridY, List<NodeData> previousNodes)
		{
			return true;
		}

		/// <summary>
		/// Whether this node type must be picked over the others offered for row gridY.
		/// </summary>
		public virtual bool ForceMapGeneration(int gridY, List<NodeData> previousNodes)
		{
			return false;
		}
	}
}
