/*
 * Belt waypoint that switches each arriving rider to its materials look and restarts the compact
 * animation. When the saved Tech temple room is this room, a ring plays at once and a crunch
 * follows 0.35 seconds later.
 */
using UnityEngine;

namespace GBC
{
	public class CompactorPoint : ConveyorBeltPoint
	{
		[SerializeField] private Transform room;
		[SerializeField] private Animator compactorAnim;

		public override void OnRiderReachedPoint(ConveyorBeltRider rider)
		{
			(rider as PartsRider).ShowAsMaterials();
			compactorAnim.Play("compact", 0, 0f);
			if (SaveData.Data.GetTempleData(CardTemple.Tech).roomId == room.gameObject.name)
			{
				AudioController.Instance.PlaySound2D("toneless_ring", MixerGroup.None, 0.25f, 0f, null, null);
				CustomCoroutine.WaitThenExecute(0.35f, delegate()
				{
					AudioController.Instance.PlaySound2D("crunch_short#2", MixerGroup.None, 0.25f, 0f, null, null);
				}, false);
			}
		}
	}
}
