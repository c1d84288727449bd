/*
 * Opponent presentation for part one, reading blueprints from the Part1 subfolder and offering
 * surrender through an olive branch held by Leshy's left arm. The surrender methods move that arm
 * through enter, accept and exit animations and toggle whether the branch can be taken.
 */
using System;
using System.Collections;
using GBC;
using UnityEngine;

namespace DiskCardGame
{
	public class Part1Opponent : Opponent
	{
		protected override string BlueprintSubfolderName => "Part1";

		public override IEnumerator DefeatedPlayerSequence()
		{
			// Started without waiting, so the dialogue keeps running while this sequence ends
			// after one second.
			StartCoroutine(Singleton<TextDisplayer>.Instance.PlayDialogueEvent("OpponentBlowOutLastCandle", TextDisplayer.MessageAdvanceMode.Auto, TextDisplayer.EventIntersectMode.Wait));
			yield return new WaitForSeconds(1f);
		}

		protected override IEnumerator VisualizePrePlayQueuedCards()
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.OpponentQueue, false, false);
			yield return new WaitForSeconds(0.15f);
		}

		protected override IEnumerator VisualizeOfferSurrender(Action surrenderAcceptedCallback)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("OpponentSurrender");
			LeshyAnimationController.Instance.LeftArm.PlayAnimation("surrender_enter");
			// Started rather than yielded, so the offer finishes at once while the wait for the
			// branch, which holds the accept callback, keeps going.
			StartCoroutine(LeshyAnimationController.Instance.WaitUntilOliveBranchTaken(surrenderAcceptedCallback));
		}

		protected override void SetSurrenderEnabled(bool surrenderEnabled)
		{
			LeshyAnimationController.Instance.SetOliveBranchInteractable(surrenderEnabled);
			// Disabling surrender also sets the hand-closed flag on the arm animator.
			LeshyAnimationController.Instance.LeftArm.SetBool("surrender_hand_closed", !surrenderEnabled);
		}

		protected override IEnumerator VisualizeAcceptSurrender()
		{
			LeshyAnimationController.Instance.SetOliveBranchInteractable(false);
			LeshyAnimationController.Instance.LeftArm.PlayAnimation("surrender_accept");
			yield return new WaitForSeconds(0.5f);
		}

		protected override void VisualizeRevokeSurrender()
		{
			LeshyAnimationController.Instance.SetOliveBranchInteractable(false);
			LeshyAnimationController.Instance.LeftArm.SetTrigger("surrender_exit");
		}
	}
}
