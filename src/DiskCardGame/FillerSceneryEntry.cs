/*
 * Scenery entry that MapGenerator spreads across the map on a jittered grid.
 */
using System;

namespace DiskCardGame
{
	[Serializable]
	public class FillerSceneryEntry : SceneryEntry
	{
	}
}
