/*
 * Scenery entry scattered a random number of times within instance bounds.
 */
using System;

namespace DiskCardGame
{
	[Serializable]
	public class ScarceSceneryEntry : SceneryEntry
	{
		public float minDensity;

		public int minInstances;

		public int maxInstances;
	}
}
