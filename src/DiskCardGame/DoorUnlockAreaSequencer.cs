/*
 * Runs a locked door that blocks directions of this area until a key story event is completed.
 * Start hides the lock node and door once the inherited unblock event is done. Pressing the lock
 * starts TryUnlockSequence, which opens the lock and calls Unblock when the key event is
 * completed. Without the key it only shakes the lock.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class DoorUnlockAreaSequencer : BlockDirectionsAreaSequencer
	{
		private void Start()
		{
			// Uses the base class's unblockStoryEvent, so a door opened earlier stays gone on
			// later loads.
			bool doorUnlocked = StoryEventsData.EventCompleted(this.unblockStoryEvent);
			this.lockNodeParent.gameObject.SetActive(!doorUnlocked);
			this.door.gameObject.SetActive(!doorUnlocked);
		}

		public void OnLockPressed()
		{
			// Runs as a coroutine so the key animation and dialogue can wait between steps.
			base.StartCoroutine(this.TryUnlockSequence());
		}

		private IEnumerator TryUnlockSequence()
		{
			// All map nodes stay non-interactable until the sequence ends. Both branches reach the
			// re-enable below, so input is always restored.
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			// requiredKeyEvent marks the key as obtained; it differs from the event that Unblock
			// relies on.
			if (StoryEventsData.EventCompleted(this.requiredKeyEvent))
			{
				AudioController.Instance.PlaySound3D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
				this.holoKey.SetActive(true);
				yield return new WaitForSeconds(0.75f);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Where did you get that?", -2.5f, 0.5f, Emotion.Anger, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return new WaitForSeconds(0.25f);
				this.holoKey.SetActive(false);
				AudioController.Instance.PlaySound3D("holomap_node_pickup", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
				this.lockAnim.Play("open", 0, 0f);
				yield return new WaitForSeconds(1f);
				// Called only after the 1 s open animation so the door clears after the lock
				// visibly opens.
				base.Unblock();
			}
			else
			{
				AudioController.Instance.PlaySound3D("holomap_encounter_select", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
				// Shakes the lock by 0.05 units for 0.1 s, matching the wait below.
				Pixelplacement.Tween.Shake(this.lockNodeParent.transform, this.lockNodeParent.transform.localPosition, Vector3.one * 0.05f, 0.1f, 0f, Pixelplacement.Tween.LoopType.None, null, null, true);
				yield return new WaitForSeconds(0.1f);
			}
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
			yield break;
		}

		[Header("Door Unlock")]
		[SerializeField]
		private StoryEvent requiredKeyEvent;

		[Header("References")]
		[SerializeField]
		private GameObject holoKey;

		[SerializeField]
		private GameObject lockNodeParent;

		[SerializeField]
		private Animator lockAnim;

		[SerializeField]
		private GameObject door;
	}
}
