/*
 * Animates a table machine with a top and a bottom card slot. Enter and Exit play its arrival and
 * departure clips with sounds, and the two Jostle methods play short shakes. InsertCard and
 * EjectCard are coroutines that move a card into and out of a slot marker. InsertCard parents the
 * card to the marker and ends by enabling the processing audio source. EjectCard disables that
 * audio first and ends by unparenting the card, so it is meant for a card that InsertCard has
 * already placed.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class DiskDrive : ManagedBehaviour
	{
		public void Enter()
		{
			// The object is activated before playing, because an Animator on an inactive
			// GameObject cannot play the clip.
			base.gameObject.SetActive(true);
			this.anim.Play("enter", 0, 0f);
			AudioController.Instance.PlaySound3D("modmachine_enter", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
		}

		public void Exit()
		{
			this.anim.Play("exit", 0, 0f);
			AudioController.Instance.PlaySound3D("modmachine_exit", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0.15f, null, null, null, null, false);
		}

		public void JostlePlugged()
		{
			this.anim.Play("pluggedin", 0, 0f);
			AudioController.Instance.PlaySound3D("modmachine_exit", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0.35f, null, null, null, null, false);
		}

		public void JostleUnplugged()
		{
			this.anim.Play("unplugged", 0, 0f);
			AudioController.Instance.PlaySound3D("modmachine_exit", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0.35f, null, null, null, null, false);
		}

		public void SetProcessingAudioOn(bool on)
		{
			this.audioSource.enabled = on;
		}

		public IEnumerator InsertCard(Card card, Vector3 insertedEulers, bool topSlot, bool fullyInserted = false, float speedModifier = 1f)
		{
			Transform slotMarker = topSlot ? this.topSlotMarker : this.bottomSlotMarker;
			// Lines the card up one unit back along the marker's forward axis, in world space, so
			// the later push travels straight into the slot.
			Tween.Position(card.transform, slotMarker.position - slotMarker.forward * 1f, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Tween.Rotation(card.transform, insertedEulers, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			// Waits out both 0.25s tweens. This first move is not scaled by speedModifier.
			yield return new WaitForSeconds(0.25f);
			// From here on the tweens are local, so local zero is the marker itself and local z
			// measures how deep the card sits.
			card.transform.parent = slotMarker.transform;
			yield return new WaitForSeconds(0.4f * speedModifier);
			AudioController.Instance.PlaySound3D("modmachine_disk_insert", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			Tween.LocalPosition(card.transform, Vector3.zero, 0.1f * speedModifier, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.2f * speedModifier);
			this.JostleUnplugged();
			// Pushes to local z 1.6 when fullyInserted and 1 otherwise. It waits only 0.3 of the
			// 0.6 span, so the processing audio starts mid-push.
			Tween.LocalPosition(card.transform, new Vector3(0f, 0f, fullyInserted ? 1.6f : 1f), 0.6f * speedModifier, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.3f * speedModifier);
			this.SetProcessingAudioOn(true);
			yield break;
		}

		public IEnumerator EjectCard(Card card, bool topSlot, float speedModifier = 1f)
		{
			this.SetProcessingAudioOn(false);
			AudioController.Instance.PlaySound3D("modmachine_disk_eject", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			// Pulls the card back to the marker origin and then to local z -1, which puts it one
			// unit out in front of the slot.
			Tween.LocalPosition(card.transform, Vector3.zero, 0.4f * speedModifier, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.4f * speedModifier);
			Tween.LocalPosition(card.transform, new Vector3(0f, 0f, -1f), 0.1f * speedModifier, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.1f * speedModifier);
			// Unparenting leaves the card at its current world position, free of the drive.
			card.transform.parent = null;
			yield break;
		}

		[SerializeField]
		private Animator anim;

		[SerializeField]
		private Transform topSlotMarker;

		[SerializeField]
		private Transform bottomSlotMarker;

		[SerializeField]
		private AudioSource audioSource;
	}
}
