/*
 * A holo map satellite dish whose on state is read from one of three saved flags: a temple story
 * event, a wizard-area story event, or one entry of the tech-area satellite array. Start snaps an
 * already-on dish to its activated rotation, shows its particles and hides its interaction node.
 * OnInteracted sets the matching flag, saves the game, hides the node and plays the turn-on
 * animation.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections;
using Pixelplacement;

namespace DiskCardGame
{
	public class HoloMapSatelliteDish : ManagedBehaviour
	{
		[SerializeField] private bool wizardAreaSatellite = false;
		[SerializeField] private bool templeSatellite = false;

		/// <summary>
		/// Read only when both flags above are false, and it must then be a valid index into
		/// techAreaSatellitesOn.
		/// </summary>
		[HideIf("@templeSatellite || wizardAreaSatellite", true),SerializeField]
		private int satelliteIndex = 0;

		[SerializeField] private float activatedRotation = 0f;

		[SerializeField] private Transform rotatingTransform = null;
		[SerializeField] private HoloMapNode node = null;
		[SerializeField] private ParticleSystem particles = null;

		private bool TurnedOn
		{
			// If both flags are set, templeSatellite wins, because it is checked first.
			get
			{
				if (this.templeSatellite)
				{
					return StoryEventsData.EventCompleted(StoryEvent.HoloTechTempleSatelliteActivated);
				}

				if (this.wizardAreaSatellite)
				{
					return StoryEventsData.EventCompleted(StoryEvent.HoloTechAreaUnlocked);
				}

				return Part3SaveData.Data.techAreaSatellitesOn[satelliteIndex];
			}
		}

		private void Start()
		{
			if (rotatingTransform != null && TurnedOn)
			{
				rotatingTransform.localEulerAngles = new Vector3(rotatingTransform.localEulerAngles.x, activatedRotation, rotatingTransform.localEulerAngles.z);
			}

			// Particles and node are shown in opposite states: an on dish shows particles and
			// hides its node.
			particles.gameObject.SetActive(TurnedOn);

			if (node != null)
			{
				node.gameObject.SetActive(!TurnedOn);
			}
		}

		public void OnInteracted()
		{
			if (this.templeSatellite)
			{
				StoryEventsData.SetEventCompleted(StoryEvent.HoloTechTempleSatelliteActivated);
				AudioController.Instance.PlaySound2D("holomap_waypoint_activate", MixerGroup.TableObjectsSFX);
				// The temple dish also marks the current area as a reached checkpoint without
				// moving the checkpoint position, then refreshes items and map colors and makes
				// the map jump.
				Part3SaveData.Data.OnReachedCheckpoint(Singleton<HoloMapAreaManager>.Instance.CurrentArea.CheckpointId, setCheckpointPos: false);
				Singleton<ItemsManager>.Instance.UpdateItems(false);
				HoloGameMap.Instance.UpdateColors(false);
				HoloGameMap.Instance.Jump();
			}
			else if (this.wizardAreaSatellite)
			{
				StoryEventsData.SetEventCompleted(StoryEvent.HoloTechAreaUnlocked);
			}
			else
			{
				Part3SaveData.Data.techAreaSatellitesOn[satelliteIndex] = true;
			}
			
			// The save happens before the animation starts, so the new flag is already written if
			// the sequence is cut short.
			SaveManager.SaveToFile(true);
			node.gameObject.SetActive(false);
			base.StartCoroutine(this.ActivateSequence());
		}

		/// <summary>
		/// Shakes the dish, turns it to activatedRotation, shakes it again and turns on the
		/// particles. Each wait matches the length of the tween before it, so the steps do not
		/// overlap.
		/// </summary>
		private IEnumerator ActivateSequence()
		{
			AudioController.Instance.PlaySound2D("holomap_node_selected", MixerGroup.TableObjectsSFX, 0.7f);
			Tween.Shake(rotatingTransform, rotatingTransform.localPosition, new Vector3(0.05f, 0f, 0.05f), 0.2f, 0f);

			yield return new WaitForSeconds(0.2f);

			Vector3 endRot = new Vector3(rotatingTransform.localEulerAngles.x, activatedRotation, rotatingTransform.localEulerAngles.z);
			Tween.LocalRotation(rotatingTransform, endRot, 0.5f, 0f);

			yield return new WaitForSeconds(0.5f);

			Tween.Shake(rotatingTransform, rotatingTransform.localPosition, new Vector3(0.05f, 0f, 0.05f), 0.2f, 0f);
			particles.gameObject.SetActive(true);
			AudioController.Instance.PlaySound2D("holomap_node_text", MixerGroup.TableObjectsSFX);
		}
	}
}
