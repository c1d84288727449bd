/*
 * Base for consumable items that are used on one chosen board slot. Subclasses supply the
 * first-person prefab and its pose, the view and cursor for choosing, and the full and valid
 * target lists. They can also react to a chosen or refused slot. ActivateSequence switches to the
 * selection view and spawns the item so it follows the hovered slot. It then waits on
 * BoardManager.ChooseTarget and either runs OnValidTargetSelected or marks the activation as
 * cancelled. The spawned item, the eyelid mask and the view lock are cleaned up in both cases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public abstract class TargetSlotItem : ConsumableItem
	{
		protected abstract string FirstPersonPrefabId { get; }

		protected abstract Vector3 FirstPersonItemPos { get; }

		protected abstract Vector3 FirstPersonItemEulers { get; }

		protected abstract View SelectionView { get; }

		protected abstract CursorType SelectionCursorType { get; }

		protected abstract List<CardSlot> GetAllTargets();

		protected abstract List<CardSlot> GetValidTargets();

		public override bool ExtraActivationPrerequisitesMet()
		{
			// Activation needs at least one valid slot, which ActivateSequence also depends on
			// when it positions the item.
			return this.GetValidTargets().Count > 0;
		}

		public override IEnumerator ActivateSequence()
		{
			this.PlayExitAnimation();
			yield return new WaitForSeconds(0.1f);
			Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0.6f, 0.2f);
			Singleton<ViewManager>.Instance.SwitchToView(this.SelectionView, false, false);
			yield return new WaitForSeconds(0.25f);
			Transform firstPersonItem = Singleton<FirstPersonController>.Instance.AnimController.SpawnFirstPersonAnimation(this.FirstPersonPrefabId, null).transform;
			// The item spawns 3 units to the right of its resting pose and is then tweened over to
			// a slot.
			firstPersonItem.localPosition = this.FirstPersonItemPos + Vector3.right * 3f;
			firstPersonItem.localEulerAngles = this.FirstPersonItemEulers;
			Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
			CardSlot target = null;
			List<CardSlot> valid = this.GetValidTargets();
			// Starts the item over the last valid slot; this index throws if the valid list is
			// empty.
			this.MoveItemToPosition(firstPersonItem, valid[valid.Count - 1].transform.position);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			// The callbacks store the chosen slot, pass refused slots to the subclass and slide
			// the item over each hovered slot. The choice is cancelled once the view leaves
			// SelectionView or it is no longer the player's main phase.
			yield return Singleton<BoardManager>.Instance.ChooseTarget(this.GetAllTargets(), valid, delegate(CardSlot slot)
			{
				target = slot;
			}, new Action<CardSlot>(this.OnInvalidTargetSelected), delegate(CardSlot slot)
			{
				this.MoveItemToPosition(firstPersonItem, slot.transform.position);
			}, () => Singleton<ViewManager>.Instance.CurrentView != this.SelectionView || !Singleton<TurnManager>.Instance.IsPlayerMainPhase, this.SelectionCursorType);
			// A null target means the choice was cancelled, so the item is flagged as not used.
			if (target != null)
			{
				// View and cursor are locked while the subclass plays its effect, so the player
				// cannot change view or interact meanwhile.
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
				Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
				yield return this.OnValidTargetSelected(target, firstPersonItem.gameObject);
			}
			else
			{
				this.ActivationCancelled = true;
			}
			// This cleanup runs after both a chosen and a cancelled target.
			UnityEngine.Object.Destroy(firstPersonItem.gameObject);
			Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 0.2f);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			yield break;
		}

		protected virtual IEnumerator OnValidTargetSelected(CardSlot targetSlot, GameObject firstPersonItem)
		{
			yield break;
		}

		protected virtual void OnInvalidTargetSelected(CardSlot targetSlot)
		{
		}

		private void MoveItemToPosition(Transform item, Vector3 targetPos)
		{
			// Only x follows the slot; the item keeps its own height and depth, sliding over 0.2
			// s.
			Tween.Position(item, new Vector3(targetPos.x, item.position.y, item.position.z), 0.2f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
		}

	}
}
