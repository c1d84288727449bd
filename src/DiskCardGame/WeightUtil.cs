/*
 * Spawns and drops the physical weight objects placed on the life scales. The prefab is chosen by
 * which scales the life manager is using, with the three defaults loaded once and cached.
 * SpawnWeight creates a weight at a position with a random rotation and can grow it from zero.
 * DropWeight then holds it briefly before letting it fall.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class WeightUtil : UnityEngine.Object
	{
		private static UnityEngine.GameObject WeightPrefab
		{
			get
			{
				// Each default is loaded lazily on first access and cached in a static field for
				// later calls.
				if (WeightUtil.part1Prefab == null)
				{
					WeightUtil.part1Prefab = ResourceBank.Get<UnityEngine.GameObject>("Prefabs/Environment/ScaleWeights/Weight");
				}
				if (WeightUtil.part3Prefab == null)
				{
					WeightUtil.part3Prefab = ResourceBank.Get<UnityEngine.GameObject>("Prefabs/Environment/ScaleWeights/Weight_Bolt");
				}
				if (WeightUtil.grimoraPrefab == null)
				{
					WeightUtil.grimoraPrefab = ResourceBank.Get<UnityEngine.GameObject>("Prefabs/Environment/ScaleWeights/Weight_Skull");
				}
				// Part1Scales use the plain weight and Part3Scales the bolt; any other scales type
				// falls through to the skull weight.
				if (Singleton<LifeManager>.Instance.Scales is Part1Scales)
				{
					return WeightUtil.part1Prefab;
				}
				if (Singleton<LifeManager>.Instance.Scales is Part3Scales)
				{
					return WeightUtil.part3Prefab;
				}
				return WeightUtil.grimoraPrefab;
			}
		}

		public static UnityEngine.GameObject SpawnWeight(UnityEngine.Transform parent, Vector3 startPos, bool tweenScale, UnityEngine.GameObject alternatePrefab = null)
		{
			UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(alternatePrefab != null ? alternatePrefab : WeightUtil.WeightPrefab);
			gameObject.transform.parent = parent;
			gameObject.transform.position = startPos;
			// onUnitSphere scaled by 360 gives each Euler angle a random value between -360 and
			// 360.
			gameObject.transform.eulerAngles = UnityEngine.Random.onUnitSphere * 360f;
			gameObject.gameObject.SetActive(true);
			// Default weights end at a uniform 0.15 scale; an alternate prefab keeps its own x
			// scale, applied to all three axes.
			float d = (alternatePrefab == null) ? 0.15f : alternatePrefab.transform.localScale.x;
			if (tweenScale)
			{
				gameObject.transform.localScale = Vector3.zero;
				Tween.LocalScale(gameObject.transform, Vector3.one * d, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			}
			return gameObject;
		}

		public static IEnumerator DropWeight(UnityEngine.GameObject weight)
		{
			// Gravity is held off for 0.12 s so the weight hangs in place before falling. Then a
			// small random push and a downward impulse of 10 send it onto the scales.
			weight.GetComponent<Rigidbody>().useGravity = false;
			yield return new WaitForSeconds(0.12f);
			weight.GetComponent<Rigidbody>().useGravity = true;
			weight.GetComponent<Rigidbody>().AddForce(UnityEngine.Random.onUnitSphere * 7f);
			weight.GetComponent<Rigidbody>().AddForce(Vector3.down * 10f, ForceMode.Impulse);
			yield break;
		}

		public const string WEIGHTS_PATH = "Prefabs/Environment/ScaleWeights/";

		private static UnityEngine.GameObject part1Prefab;

		private static UnityEngine.GameObject part3Prefab;

		private static UnityEngine.GameObject grimoraPrefab;
	}
}
