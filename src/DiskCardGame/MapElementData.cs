/*
 * Base map element with an id and a position; the prefab path is stored privately, set through
 * SetPrefabPath, and subclasses may override it.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class MapElementData
	{
		[HideInInspector]
		public int id;

		public Vector2 position;

		[SerializeField]
		[HideInInspector]
		private string prefabPath;

		public virtual string PrefabPath
		{
			get
			{
				return prefabPath;
			}
		}

		public void SetPrefabPath(string path)
		{
			prefabPath = path;
		}
	}
}
