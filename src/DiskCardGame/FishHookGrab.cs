using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// The angler's hook. It is aimed at one player slot; whatever player card is in that slot is
	/// hooked, and pulling the hook drags a hooked card across to the opponent's side.
	/// </summary>
	public class FishHookGrab : BossBehaviour
	{
		/// <summary>
		/// A card already in the chosen slot is hooked at once.
		/// </summary>
		public IEnumerator AimHookAtRandomSlot()
		{
			List<CardSlot> playerSlots = Singleton<BoardManager>.Instance.PlayerSlotsCopy;
			this.targetSlot = playerSlots[Random.Range(0, playerSlots.Count)];
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
			yield return new WaitForSeconds(0.1f);
			LeshyAnimationController.Instance.RightArm.SetTrigger("angler_hook_aim");
			LeshyAnimationController.Instance.RightArm.OffsetPosition(this.targetSlot.transform.position + this.HOOK_OFFSET, 0.2f);
			yield return new WaitForSeconds(0.25f);
			if (this.targetSlot.Card != null && !this.targetSlot.Card.OpponentCard)
			{
				this.targetSlot.Card.Status.anglerHooked = true;
			}
			yield break;
		}

		/// <summary>
		/// Only a hooked card still in the aimed slot is taken, and only when the slot across from
		/// it is empty. The hook is spent either way.
		/// </summary>
		public IEnumerator PullHook()
		{
			if (this.targetSlot == null)
			{
				yield break;
			}
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
			LeshyAnimationController.Instance.RightArm.SetTrigger("angler_hook_pull");
			yield return new WaitForSeconds(0.25f);
			PlayableCard card = this.targetSlot.Card;
			if (card != null && card.Status.anglerHooked && this.targetSlot.opposingSlot.Card == null)
			{
				card.Status.anglerHooked = false;
				AudioController.Instance.PlaySound3D("angler_use_hook", MixerGroup.TableObjectsSFX, card.transform.position, 1f);
				card.SetIsOpponentCard(true);
				yield return Singleton<BoardManager>.Instance.AssignCardToSlot(card, this.targetSlot.opposingSlot, 0.1f);
				yield return new WaitForSeconds(0.25f);
			}
			LeshyAnimationController.Instance.RightArm.ResetPosition(0.2f, false);
			this.targetSlot = null;
			yield break;
		}

		/// <summary>
		/// A player card played into the aimed slot is hooked.
		/// </summary>
		public IEnumerator OnOtherCardResolved(PlayableCard otherCard)
		{
			if (this.targetSlot != null && otherCard.Slot == this.targetSlot && !otherCard.OpponentCard)
			{
				otherCard.Status.anglerHooked = true;
			}
			yield break;
		}

		/// <summary>
		/// A player card moved into the aimed slot is hooked; a hooked card moved out of it is let
		/// go.
		/// </summary>
		public IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
		{
			if (this.targetSlot != null && !otherCard.OpponentCard)
			{
				otherCard.Status.anglerHooked = otherCard.Slot == this.targetSlot;
			}
			yield break;
		}

		/// <summary>
		/// Lets go of any hooked card before the behaviour is removed.
		/// </summary>
		public override IEnumerator CleanUpAndDestroy()
		{
			if (this.targetSlot != null && this.targetSlot.Card != null)
			{
				this.targetSlot.Card.Status.anglerHooked = false;
			}
			this.targetSlot = null;
			yield return base.CleanUpAndDestroy();
			yield break;
		}

		private CardSlot targetSlot;

		/// <summary>
		/// The hook hangs just above and behind the aimed slot.
		/// </summary>
		private readonly Vector3 HOOK_OFFSET = new Vector3(0f, 1f, 1f);
	}
}
