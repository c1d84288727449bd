/*
 * Runs only once, on entering the area after the Telegrapher is defeated. It marks
 * DredgingRoomUnlocked and plays a security-camera cutscene. Pausing, interaction, game flow and
 * the view controller are frozen, the map powers down and the area is destroyed. P03's face then
 * steps through camera feeds to static before the controls are restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class UnlockDredgingRoomAreaSequencer : HoloAreaSpecialSequencer
	{
		public override void OnAreaEntered()
		{
			if (CanTriggerSequence())
			{
				// The event is recorded before the coroutine starts, so entering the area again
				// while the cutscene plays cannot trigger it a second time.
				StoryEventsData.SetEventCompleted(StoryEvent.DredgingRoomUnlocked, false, true);

				// Runs on the shared runner because the current area object is destroyed partway
				// through the sequence.
				CustomCoroutine.Instance.StartCoroutine(CheckSecurityCameras());
			}
		}

		private bool CanTriggerSequence()
		{
			return !StoryEventsData.EventCompleted(StoryEvent.DredgingRoomUnlocked) &&
				StoryEventsData.EventCompleted(StoryEvent.TelegrapherDefeated);
		}

		private IEnumerator CheckSecurityCameras()
		{
			PauseMenu.pausingDisabled = true;
			Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			// The view controller is turned back on before SwitchToView, while the game flow
			// manager stays disabled until the end.
			Singleton<GameFlowManager>.Instance.enabled = false;
			Singleton<ViewManager>.Instance.Controller.enabled = false;
			
			yield return new WaitForSeconds(0.25f);

			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("P03CheckSecurityCams1", TextDisplayer.MessageAdvanceMode.Input);
			
			HoloGameMap.Instance.Jump();
			HoloGameMap.Instance.ShowPoweredOn(false);
			
			UnityEngine.Object.Destroy(Singleton<HoloMapAreaManager>.Instance.CurrentArea.gameObject);
			
			Singleton<ViewManager>.Instance.Controller.enabled = true;
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			
			yield return new WaitForSeconds(0.5f);

			// The face steps at 2.5 s, 1 s and 1 s, then holds static for 2 s before the second
			// dialogue.
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.SecurityCamera1, true, true);
			
			yield return new WaitForSeconds(2.5f);

			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.SecurityCamera2, true, true);

			yield return new WaitForSeconds(1f);
			
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.SecurityCamera3, true, true);
			
			yield return new WaitForSeconds(1f);
			
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.CrackedStatic, true, true);

			yield return new WaitForSeconds(2f);

			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("P03CheckSecurityCams2", TextDisplayer.MessageAdvanceMode.Input);
			
			PauseMenu.pausingDisabled = false;
			Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<GameFlowManager>.Instance.enabled = true;
			
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
		}
	}
}
