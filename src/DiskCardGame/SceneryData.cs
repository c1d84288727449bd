/*
 * Scenery asset giving an avoidance radius, base rotation, scale ranges, a Perlin height flag and
 * prefab names. GetRandomPrefabId picks a name uniformly with Unity's Random, and MapGenerator
 * prefixes it with PREFABS_ROOT.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	[CreateAssetMenu(fileName = "SceneryData", menuName = "Map/SceneryData", order = 1)]
	public class SceneryData : ScriptableObject
	{
		public float radius;

		[Header("Rotation Params")]
		public Vector3 baseEulers;

		[Header("Scale Params")]
		public Vector2 minScale;

		public Vector2 maxScale;

		public bool perlinNoiseHeight;

		[SerializeField]
		private List<string> prefabNames = new List<string>();

		public static string PREFABS_ROOT = "Prefabs/Map/MapScenery/";

		public string GetRandomPrefabId()
		{
			return prefabNames[Random.Range(0, prefabNames.Count)];
		}
	}
}
