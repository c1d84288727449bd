using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// The regions a Part 1 run passes through: regions[tier] lists the regions that may be drawn
	/// for that tier. Loaded from resources on first use.
	/// </summary>
	[CreateAssetMenu(fileName = "RegionProgression", menuName = "Map/RegionProgression", order = 1)]
	public class RegionProgression : SerializedScriptableObject
	{
		public static RegionProgression Instance
		{
			get
			{
				if (RegionProgression.instance == null)
				{
					RegionProgression.instance = ResourceBank.Get<RegionProgression>("Data/Map/RegionProgression");
				}
				return RegionProgression.instance;
			}
		}

		public List<List<RegionData>> regions = new List<List<RegionData>>();

		/// <summary>
		/// Uses Unity's global random; the tier must have at least one region.
		/// </summary>
		public static int GetRandomRegionIndexForTier(int tier)
		{
			return Random.Range(0, RegionProgression.Instance.regions[tier].Count);
		}

		private static RegionProgression instance;
	}
}
