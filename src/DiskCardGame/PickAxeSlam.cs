using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// The prospector's pickaxe. Each strike brings the pickaxe arm down on a player slot and
	/// turns the card there into a golden pelt.
	/// </summary>
	public class PickAxeSlam : BossBehaviour
	{
		/// <summary>
		/// The arm swings in, lands 2.6 left of and 2 beyond the slot, and is pulled back 0.35 s
		/// after the hit. An empty slot is struck but nothing changes.
		/// </summary>
		public IEnumerator StrikeCardSlot(CardSlot slot)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
			yield return new WaitForSeconds(0.1f);
			LeshyAnimationController.Instance.RightArm.SetTrigger("prospector_strike");
			yield return new WaitForSeconds(0.5f);
			Vector3 targetPos = slot.transform.position;
			LeshyAnimationController.Instance.RightArm.OffsetPosition(new Vector3(targetPos.x - 2.6f, 0f, targetPos.z + 2f), 0.2f);
			yield return new WaitForSeconds(0.25f);
			AudioController.Instance.PlaySound3D("metal_object_hit#1", MixerGroup.TableObjectsSFX, targetPos, 1f);
			Singleton<CameraEffects>.Instance.Shake(0.05f, 0.2f);
			if (slot.Card != null)
			{
				yield return slot.Card.TransformIntoCard(CardLoader.GetCardByName("PeltGolden"), null);
			}
			yield return new WaitForSeconds(0.35f);
			LeshyAnimationController.Instance.RightArm.ResetPosition(0.2f, false);
			yield return new WaitForSeconds(0.2f);
			yield break;
		}
	}
}
