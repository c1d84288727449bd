/*
 * Belt waypoint that tips each arriving rider 15 degrees over 0.4 s and then detaches it from its
 * mover. Starting at 0.4 s, the rider fades out over 0.25 s and falls 3 units over 1 s, then is
 * destroyed.
 */
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class DropPoint : ConveyorBeltPoint
	{
		public override void OnRiderReachedPoint(ConveyorBeltRider rider)
		{
			Tween.Rotate(rider.transform, new Vector3(0f, 0f, 15f), Space.Self, 0.4f, 0f, null, Tween.LoopType.None, null, delegate
			{
				rider.Mover = null;
			}, true);
			Tween.Color(rider.GetComponent<SpriteRenderer>(), new Color(1f,1f,1f,0f), 0.25f, 0.4f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			Tween.Position(rider.transform, rider.transform.position + Vector3.down * 3f, 1f, 0.4f, Tween.EaseIn, Tween.LoopType.None, null, delegate
			{
				Destroy(rider.gameObject);
			}, true);
		}
	}
}
