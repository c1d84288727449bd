using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// A drawn path between two map points. Its model runs one unit along local z, so the segment
	/// sits at the midpoint, faces the end point and is stretched to the length it covers.
	/// </summary>
	public class PathSegment : ManagedBehaviour
	{
		/// <summary>
		/// The spawned nodes this path touches, one or two.
		/// </summary>
		public List<MapNode> Nodes
		{
			get
			{
				return this.nodes;
			}
		}

		/// <summary>
		/// lengthMultiplier shortens the path so it stops short of both points; 0.9 covers the
		/// middle 90%. With local set the points are in the parent's space.
		/// </summary>
		public void SetPoints(Vector3 startPoint, Vector3 endPoint, float lengthMultiplier, bool local)
		{
			Vector3 direction = endPoint - startPoint;
			Vector3 midPoint = startPoint + direction * 0.5f;
			Quaternion rotation = (direction == Vector3.zero) ? Quaternion.identity : Quaternion.LookRotation(direction, Vector3.up);
			if (local)
			{
				base.transform.localPosition = midPoint;
				base.transform.localRotation = rotation;
			}
			else
			{
				base.transform.position = midPoint;
				base.transform.rotation = rotation;
			}
			base.transform.localScale = new Vector3(1f, 1f, direction.magnitude * lengthMultiplier);
		}

		private List<MapNode> nodes = new List<MapNode>();
	}
}
