using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// One piece of map scenery: which SceneryData it comes from and its placement. position is in
	/// map data units; rotation holds euler angles.
	/// </summary>
	public class SceneryElementData : MapElementData
	{
		public SceneryData data;

		public Vector3 rotation;

		public Vector3 scale = Vector3.one;
	}
}
