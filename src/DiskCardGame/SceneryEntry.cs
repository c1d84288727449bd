/*
 * Serializable base entry that ties a scenery list item to its SceneryData.
 */
using System;

namespace DiskCardGame
{
	[Serializable]
	public class SceneryEntry
	{
		public SceneryData data;
	}
}
