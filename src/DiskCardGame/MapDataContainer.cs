/*
 * Debug asset holding one MapData together with the parent transform, dimensions and start z
 * grouped as read parameters; SerializedScriptableObject lets Odin serialize the MapData in full.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace DiskCardGame
{
	[CreateAssetMenu(fileName = "MapDataContainer", menuName = "Debug/MapDataContainer", order = 1)]
	public class MapDataContainer : SerializedScriptableObject
	{
		[BoxGroup("Map Data", true, false, 0)]
		public MapData map;

		[BoxGroup("Read Map Params", true, false, 0)]
		public Transform mapParent;

		[BoxGroup("Read Map Params", true, false, 0)]
		public Vector2 mapDimensions;

		[BoxGroup("Read Map Params", true, false, 0)]
		public float mapStartZ;
	}
}
