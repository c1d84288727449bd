/*
 * Runs only once, on entering the area after the Archivist or the Photographer is defeated. It
 * marks FMVClips3 and plays a camera memory-warning sequence that locks controls, shuts off the
 * camera and pauses the loop audio. It then shows a new memory card and waits for the player to
 * open and close the footage before restoring everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class VideoCamClipsAreaSequencer : HoloAreaSpecialSequencer
	{
		public override void OnAreaEntered()
		{
			if (CanTriggerSequence())
			{
				StoryEventsData.SetEventCompleted(StoryEvent.FMVClips3, false, true);

				// Started on this component, so the sequence stops if this object is disabled or
				// destroyed.
				StartCoroutine(CameraOutOfMemorySequence());
			}
		}

		private bool CanTriggerSequence()
		{
			return !StoryEventsData.EventCompleted(StoryEvent.FMVClips3) &&
				 (StoryEventsData.EventCompleted(StoryEvent.ArchivistDefeated) ||
				  StoryEventsData.EventCompleted(StoryEvent.PhotographerDefeated));
		}

		private IEnumerator CameraOutOfMemorySequence()
		{
			PauseMenu.pausingDisabled = true;
			Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			Singleton<GameFlowManager>.Instance.enabled = false;
			
			// ReLockView waits for the view to become unlocked and then locks it again, firing at
			// most once. It is stopped before the final unlock so it cannot re-lock the view
			// afterwards.
			Coroutine lockViewCoroutine = StartCoroutine(ReLockView());
			
			yield return new WaitForSeconds(1.5f);
			
			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("memory_warning");
			
			AudioController.Instance.PlaySound2D("videocam_jumpback");

			yield return new WaitForSeconds(3f);

			// The lock is applied again before shutoff, since ReLockView corrects only a single
			// unlock.
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			
			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("shutoff");

			AudioController.Instance.PlaySound2D("holomap_power_off_cooldown");
			
			AudioController.Instance.SetLoopPaused(true);

			yield return new WaitForSeconds(4f);
			
			Singleton<VideoCameraRig>.Instance.PlayNewMemoryCardAnimation();

			// Waits for footage viewing to begin and then to end; waiting only for it to be off
			// would pass at once.
			yield return new WaitUntil(() => Singleton<VideoCameraRig>.Instance.ViewingFootage);
			yield return new WaitUntil(() => !Singleton<VideoCameraRig>.Instance.ViewingFootage);
			
			AudioController.Instance.SetLoopPaused(false);
			
			PauseMenu.pausingDisabled = false;
			Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
			
			if (lockViewCoroutine != null) StopCoroutine(lockViewCoroutine);

			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<GameFlowManager>.Instance.enabled = true;
		}

		private IEnumerator ReLockView()
		{
			yield return new WaitUntil(() => Singleton<ViewManager>.Instance.Controller.LockState == ViewLockState.Unlocked);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		}
	}
}
