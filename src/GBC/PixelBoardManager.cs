/*
 * Adapts the board manager to the pixel board. It detects cancel input while a slot or sacrifice
 * is being chosen, hides the cursor on cleanup, snaps created cards onto their slot with a spawn
 * animation, and tweens queued opponent cards into their queue slots.
 */
using System.Collections;
using UnityEngine;
using DiskCardGame;
using Pixelplacement;

namespace GBC
{
	public class PixelBoardManager : BoardManager
	{
		private const float QUEUED_SLOT_OFFSET = -0.13f;

		protected override float SlotHeightOffset => 0f;

        public override void ManagedUpdate()
		{
			if (ChoosingSlot || ChoosingSacrifices)
			{
				// This only sets the flag and never clears it.
				if (CancellingPlacement())
					cancelledPlacementWithInput = true;
			}
		}

		public override IEnumerator CleanUp()
		{
			InteractionCursor.Instance.InteractionDisabled = true;
			InteractionCursor.Instance.SetHidden(true);
			yield break;
		}

        protected override IEnumerator TransitionAndResolveCreatedCard(PlayableCard card, CardSlot slot, float transitionLength, bool resolveTriggers = true)
        {
			card.transform.position = slot.transform.position;
			(card.Anim as PixelCardAnimationController).PlaySpawnAnimation();
			yield return base.TransitionAndResolveCreatedCard(card, slot, transitionLength, resolveTriggers);
        }

        protected override void MoveQueuedCardToSlot(PlayableCard card, CardSlot slot, float transitionDuration = 0.1f, bool doTween = true, bool setStartPosition = true)
        {
			card.RenderCard();
			Transform queueTransform = OpponentQueueSlots[slot.Index].transform;

			if (setStartPosition)
				card.transform.position = (Vector2)queueTransform.position + Vector2.up * 1;

			// The tween ends QUEUED_SLOT_OFFSET below the queue slot's position, which is slightly
			// lower than the slot itself.
			Tween.Position(card.transform, queueTransform.position + Vector3.up * QUEUED_SLOT_OFFSET,
				transitionDuration, 0f, Tween.EaseInOut);
		}

		private bool CancellingPlacement()
		{
			// Cancel always cancels. Select cancels when the cursor is on anything other than a
			// player card slot, including an opponent slot or an object that is not a slot.
			if (InputButtons.GetButtonDown(Button.Cancel))
				return true;
			else if (InputButtons.GetButtonDown(Button.Select) &&
				(!(Singleton<InteractionCursor>.Instance.CurrentInteractable is CardSlot) ||
				!(Singleton<InteractionCursor>.Instance.CurrentInteractable as CardSlot).IsPlayerSlot))
				return true;
			return false;
		}
	}
}
