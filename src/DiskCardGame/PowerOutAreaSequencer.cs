/*
 * The first time a waypoint in this area is reached, the holo map powers down, dialogue plays, the
 * area is destroyed and HoloMapOutOfPower is recorded. A first-person fetch sequence then gates
 * its dialogue on the current room and on carrying a battery out of the zone where it was picked
 * up. Saving after this area's waypoint is turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class PowerOutAreaSequencer : HoloAreaSpecialSequencer
	{
		public override bool SaveAfterWaypoint => false;

		public override IEnumerator OnWaypointReached()
		{
			if (!StoryEventsData.EventCompleted(StoryEvent.HoloMapOutOfPower))
			{
				// Interaction stays off through the power-down animation, and the view stays
				// locked until the dialogue has ended and the area is gone.
				Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;

				yield return new WaitForSeconds(0.5f);
				
				HoloGameMap.Instance.Jump();
				HoloGameMap.Instance.ShowPoweredOn(false);
				
				AudioController.Instance.PlaySound3D("holomap_power_off_cooldown", MixerGroup.TableObjectsSFX, HoloGameMap.Instance.transform.position);
				
				AudioController.Instance.StopLoop();

				yield return new WaitForSeconds(2f);
				
				Singleton<InteractionCursor>.Instance.InteractionDisabled = false;

				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("HoloMapPowerOut", TextDisplayer.MessageAdvanceMode.Input);
				
				UnityEngine.Object.Destroy(Singleton<HoloMapAreaManager>.Instance.CurrentArea.gameObject);

				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;

				StoryEventsData.SetEventCompleted(StoryEvent.HoloMapOutOfPower, false, true);

				// Started on the shared CustomCoroutine runner, so the sequence does not depend on
				// the area object destroyed above.
				CustomCoroutine.Instance.StartCoroutine(FetchSequence());
			}
		}

		private IEnumerator FetchSequence()
		{
			// Waits until the game is back in first-person 3D before freezing look and movement
			// for the first dialogue.
			yield return new WaitUntil(() => Singleton<GameFlowManager>.Instance.CurrentGameState == GameState.FirstPerson3D);

			Singleton<FirstPersonController>.Instance.LookLocked = Singleton<FirstPersonController>.Instance.MoveLocked = true;

			yield return new WaitForSeconds(0.5f);
			
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FactoryFetchBattery1", TextDisplayer.MessageAdvanceMode.Input);
			
			Singleton<FirstPersonController>.Instance.LookLocked = Singleton<FirstPersonController>.Instance.MoveLocked = false;
			
			// The room is matched by a substring of its name.
			yield return new WaitUntil(() => Singleton<FirstPersonController>.Instance.CurrentZone.Room.name.Contains("Inspection"));
			
			Singleton<FirstPersonController>.Instance.LookLocked = Singleton<FirstPersonController>.Instance.MoveLocked = true;

			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FactoryFetchBattery2", TextDisplayer.MessageAdvanceMode.Input);
			
			Singleton<FirstPersonController>.Instance.LookLocked = Singleton<FirstPersonController>.Instance.MoveLocked = false;
			
			yield return new WaitUntil(() => PlayerHasBattery());

			// The zone where the battery was first held is recorded; the last dialogue plays only
			// after the player leaves that zone while still holding a battery.
			NavigationZone3D batteryZone = Singleton<FirstPersonController>.Instance.CurrentZone;
			
			yield return new WaitUntil(() => Singleton<FirstPersonController>.Instance.CurrentZone != batteryZone && PlayerHasBattery());
			
			Singleton<FirstPersonController>.Instance.LookLocked = Singleton<FirstPersonController>.Instance.MoveLocked = true;

			yield return new WaitForSeconds(0.5f);
			
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FactoryFetchBattery3", TextDisplayer.MessageAdvanceMode.Input);
			
			Singleton<FirstPersonController>.Instance.LookLocked = Singleton<FirstPersonController>.Instance.MoveLocked = false;
		}

		private bool PlayerHasBattery()
		{
			// Any holdable whose name contains "Battery" counts; holding nothing returns false.
			return Singleton<FirstPersonController>.Instance.ItemHolder.Holdable != null && Singleton<FirstPersonController>.Instance.ItemHolder.Holdable.name.Contains("Battery");
		}
	}
}
