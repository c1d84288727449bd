using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// Authored scenery placed on a map before the generated filler, which then keeps clear of it.
	/// </summary>
	[CreateAssetMenu(fileName = "PredefinedScenery", menuName = "Map/PredefinedScenery", order = 1)]
	public class PredefinedScenery : SerializedScriptableObject
	{
		public List<SceneryElementData> scenery = new List<SceneryElementData>();
	}
}
