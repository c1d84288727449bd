/*
 * Sends the player up an elevator once all tech-area satellites are on. The first time, the beam
 * activates with a sound and map jump and the save flag techElevatorOn is set. Later trips show
 * the beam at once. In both cases the marker rises, then TakeElevatorUp moves to the destination
 * and closes the hatch.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ElevatorUpAreaSequencer : ElevatorAreaSequencer
	{
		public override void OnAreaEntered()
		{
			// Shows the beam on entry only when a previous trip has already turned the elevator
			// on.
			this.elevatorBeam.SetActive(Part3SaveData.Data.techElevatorOn);
		}

		public override IEnumerator PreEnteredSequence()
		{
			bool allSatOn = true;
			// Any satellite off clears the flag. An empty array leaves it true.
			for (int i = 0; i < Part3SaveData.Data.techAreaSatellitesOn.Length; i++)
			{
				if (!Part3SaveData.Data.techAreaSatellitesOn[i])
				{
					allSatOn = false;
				}
			}
			// With any satellite off, nothing happens and the area behaves normally.
			if (allSatOn)
			{
				base.GetComponent<HoloMapArea>().HideDirectionNodes();
				if (!Part3SaveData.Data.techElevatorOn)
				{
					yield return new WaitForSeconds(1f);
					AudioController.Instance.PlaySound3D("holomap_waypoint_activate", MixerGroup.ExplorationSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
					this.elevatorBeam.SetActive(true);
					HoloGameMap.Instance.Jump();
					yield return new WaitForSeconds(1f);
					// Set only after the activation effects, so they play only on the first trip.
					Part3SaveData.Data.techElevatorOn = true;
				}
				else
				{
					this.elevatorBeam.SetActive(true);
					yield return new WaitForSeconds(0.5f);
				}
				// This 10-unit rise is cancelled by WaitThenMoveToNewArea about 0.25 s in, before
				// it finishes.
				Pixelplacement.Tween.Position(PlayerMarker.Instance.transform, PlayerMarker.Instance.transform.position + Vector3.up * 10f, 1f, 0f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, null, true);
				yield return new WaitForSeconds(0.25f);
				// Started on CustomCoroutine.Instance so the move is not tied to this component.
				CustomCoroutine.Instance.StartCoroutine(this.TakeElevatorUp());
			}
			yield break;
		}

		private IEnumerator TakeElevatorUp()
		{
			yield return base.WaitThenMoveToNewArea();
			base.HatchAnim.Play("close", 0, 0f);
			Vector3 oldPos = PlayerMarker.Instance.transform.position;
			Pixelplacement.Tween.Position(PlayerMarker.Instance.transform, oldPos + Vector3.up * 0.5f, 0.25f, 0f, Pixelplacement.Tween.EaseOut, Pixelplacement.Tween.LoopType.None, null, null, true);
			// The second tween has a 0.25 s delay, so it starts as the first ends: a 0.5-unit hop
			// up and back down to the area center.
			Pixelplacement.Tween.Position(PlayerMarker.Instance.transform, oldPos, 0.25f, 0.25f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, null, true);
			yield break;
		}

		[SerializeField]
		private GameObject elevatorBeam;
	}
}
