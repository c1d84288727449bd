/*
 * Asks the player to fetch a gems module the first time this area is entered, and shows the block
 * icons only after the request. A first visit plays the request dialogue and sets the
 * GemsModuleRequested story event. Later visits while still blocked play a reminder instead.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class FetchGemsModuleAreaSequencer : BlockDirectionsAreaSequencer
	{
		protected override void OnAreaEnteredAndBlocked()
		{
			// Hides the stop icons before the request so the block is not shown until the dialogue
			// explains it.
			if (!StoryEventsData.EventCompleted(StoryEvent.GemsModuleRequested))
			{
				base.SetStopIconsShown(false);
			}
		}

		public override IEnumerator PreEnteredSequence()
		{
			// Checked before the request block below, so the visit that sets the event does not
			// also get the reminder.
			if (!base.UnblockEventCompleted && StoryEventsData.EventCompleted(StoryEvent.GemsModuleRequested))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("HoloMapFetchGemsModuleReminder", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			if (!StoryEventsData.EventCompleted(StoryEvent.GemsModuleRequested))
			{
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
				yield return new WaitForSeconds(1f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("HoloMapFetchGemsModule", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				yield return new WaitForSeconds(0.5f);
				// The sound is placed 4 units to the right of this area.
				AudioController.Instance.PlaySound3D("factory_drawbridge", MixerGroup.TableObjectsSFX, base.transform.position + Vector3.right * 4f, 1f, 0f, null, null, null, null, false);
				yield return new WaitForSeconds(1f);
				StoryEventsData.SetEventCompleted(StoryEvent.GemsModuleRequested, false, true);
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				// The stop icons appear only after the request has been made.
				base.SetStopIconsShown(true);
			}
			yield break;
		}
	}
}
