using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// An authored map layout: one list of nodes per row, from the first row to the last. Rows may
	/// be no wider than the map grid; the generator links the nodes and gives them ids.
	/// </summary>
	[CreateAssetMenu(fileName = "PredefinedNodes", menuName = "Map/PredefinedNodes", order = 1)]
	public class PredefinedNodes : SerializedScriptableObject
	{
		public List<List<NodeData>> nodeRows = new List<List<NodeData>>();
	}
}
