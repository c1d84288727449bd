/*
 * Gives repeatable random values for a seed using Unity's global generator: each method saves
 * Random.state, reseeds, draws one value and restores the saved state, so the caller's ongoing
 * random sequence is unaffected. The same seed always gives the same result.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
	public class SeededRandom
	{
		/// <summary>
		/// True when the seeded value is above 0.5.
		/// </summary>
		public static bool Bool(int seed)
		{
			return SeededRandom.Value(seed) > 0.5f;
		}

		/// <summary>
		/// Unity's integer Range excludes max, so Range(0, 3, seed) gives 0, 1 or 2.
		/// </summary>
		public static int Range(int min, int max, int seed)
		{
			UnityEngine.Random.State state = UnityEngine.Random.state;
			UnityEngine.Random.InitState(seed);
			int result = UnityEngine.Random.Range(min, max);
			UnityEngine.Random.state = state;
			return result;
		}

		public static float Value(int seed)
		{
			UnityEngine.Random.State state = UnityEngine.Random.state;
			UnityEngine.Random.InitState(seed);
			float value = UnityEngine.Random.value;
			UnityEngine.Random.state = state;
			return value;
		}

		public static Vector2 InsideUnitCircle(int seed)
		{
			UnityEngine.Random.State state = UnityEngine.Random.state;
			UnityEngine.Random.InitState(seed);
			Vector2 insideUnitCircle = UnityEngine.Random.insideUnitCircle;
			UnityEngine.Random.state = state;
			return insideUnitCircle;
		}
	}
}
