/*
 * Describes one camera placement, position, rotation and field of view, plus the hand's pose.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class ViewInfo
	{
		public Vector3 camPosition;

		public Vector3 camRotation;

		public float fov;

		public Vector3 handPosition = PlayerHand3D.DEFAULT_HAND_POS;

		public Vector3 handRotation = new Vector3(25.767f, 0f, 0f);
	}
}
