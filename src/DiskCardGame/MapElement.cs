/*
 * A pooled map item that carries its data and has empty roll hooks for subclasses; OnEnable is
 * overridden to do nothing.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class MapElement : PooledObject
	{
		public MapElementData Data { get; set; }

		public virtual void OnMapRollStart()
		{
		}

		public virtual void OnMapUnrollEnd()
		{
		}

		protected override void OnEnable()
		{
		}
	}
}
