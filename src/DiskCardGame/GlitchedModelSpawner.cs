/*
 * Drops randomly rotated models from random points along a polyline of marker transforms. Each
 * timer tick spawns one model, which falls linearly while spinning and glitches out at the bottom.
 * Most spawns use a random common template, but every uniqueSpawnFrequency-th spawn takes the next
 * unique template in order until that list runs out. PreWarm spawns fourteen models already
 * part-way through their fall, so the scene starts with models at staggered heights.
 */
using Pixelplacement;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class GlitchedModelSpawner : TimedBehaviour
	{
		[Header("ModelSpawner")]
		[SerializeField]
		private List<Transform> spawnAreaMarkers;

		[SerializeField]
		private float minFallDist;

		[SerializeField]
		private float maxFallDist;

		[SerializeField]
		private int uniqueSpawnFrequency;

		[SerializeField]
		private List<GameObject> uniqueSpawnObjects;

		[SerializeField]
		private List<GameObject> commonSpawnObjects;

		private int spawnCounter;

		private int uniqueSpawnIndex;

		public void PreWarm()
		{
			SpawnModel(0.95f);
			SpawnModel(0.9f);
			SpawnModel(0.85f);
			SpawnModel(0.8f);
			SpawnModel(0.75f);
			SpawnModel(0.7f);
			SpawnModel(0.65f);
			SpawnModel(0.6f);
			SpawnModel(0.55f);
			SpawnModel(0.5f);
			SpawnModel(0.45f);
			SpawnModel(0.4f);
			SpawnModel(0.3f);
			SpawnModel(0.1f);
		}

		protected override void OnTimerReached()
		{
			SpawnModel();
		}

		private void SpawnModel(float prewarmedCompletion = 0f)
		{
			spawnCounter++;
			GameObject spawnTemplate;
			// The counter resets only when a unique template is used. Once the uniques run out, it
			// climbs past uniqueSpawnFrequency, the equality never holds again, and all later
			// spawns are common. With a frequency of 5, spawns 1 to 4 are common and the 5th is
			// unique.
			if (spawnCounter == uniqueSpawnFrequency && uniqueSpawnIndex < uniqueSpawnObjects.Count)
			{
				spawnCounter = 0;
				spawnTemplate = uniqueSpawnObjects[uniqueSpawnIndex];
				uniqueSpawnIndex++;
			}
			else
			{
				spawnTemplate = commonSpawnObjects[Random.Range(0, commonSpawnObjects.Count)];
			}
			// A null template entry produces no model, but the counter and unique index changes
			// above still stand.
			if (!(spawnTemplate != null))
			{
				return;
			}
			GameObject model = Object.Instantiate(spawnTemplate, base.transform);
			model.SetActive(value: true);
			Vector3 localPosition = (model.transform.localPosition = base.transform.InverseTransformPoint(GetRandomSpawnPos()));
			float fallDist = minFallDist + (maxFallDist - minFallDist) * Random.value;
			// prewarmedCompletion places the model that fraction of the way down. For example, 0.5
			// with a 4-unit fall starts it 2 units below the spawn point.
			model.transform.localPosition = localPosition + Vector3.down * fallDist * prewarmedCompletion;
			// The remaining duration scales the same way: a full fall takes 10 seconds, so a
			// completion of 0.5 leaves 5 seconds.
			Tween.LocalPosition(model.transform, localPosition + Vector3.down * fallDist, 10f - 10f * prewarmedCompletion, 0f, Tween.EaseLinear, Tween.LoopType.None, null, delegate
			{
				GlitchOutAssetEffect.GlitchModel(model.transform, false, true);
			});
			model.transform.rotation = Random.rotation;
			Tween.Rotate(model.transform, Random.onUnitSphere * 50f, Space.World, 20f, 0f);
		}

		private Vector3 GetRandomSpawnPos()
		{
			// Random.Range with int bounds excludes the upper bound, so index stops one short of
			// the last marker and index + 1 is always a valid segment end. This needs at least two
			// markers.
			int index = Random.Range(0, spawnAreaMarkers.Count - 1);
			float segmentFraction = Random.value;
			Vector3 position = spawnAreaMarkers[index].position;
			Vector3 nextPosition = spawnAreaMarkers[index + 1].position;
			Vector3 normalized = (nextPosition - position).normalized;
			// Returns a uniformly random point along the chosen segment.
			return spawnAreaMarkers[index].position + normalized * Vector3.Distance(nextPosition, position) * segmentFraction;
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = GameColors.Instance.blue;
			if (spawnAreaMarkers == null || spawnAreaMarkers.Count <= 1)
			{
				return;
			}
			for (int i = 1; i < spawnAreaMarkers.Count; i++)
			{
				Gizmos.DrawLine(spawnAreaMarkers[i - 1].position, spawnAreaMarkers[i].position);
			}
		}
	}
}
