/*
 * Plays a one-time holo-map cutscene the first time this area is entered, gated on the
 * Part3MetBonelord story event. Awake hides the referenced figure, and PreEnteredSequence shows
 * it, runs three dialogue events with sounds, a camera shutoff animation and a voice-over, then
 * hides it again. The view is locked for the whole cutscene and unlocked only after the last
 * dialogue.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class BonelordAreaSequencer : HoloAreaSpecialSequencer
	{
		private void Awake()
		{
			// Keeps the figure hidden until the cutscene reveals it.
			this.bonelordObj.gameObject.SetActive(false);
		}

		public override IEnumerator PreEnteredSequence()
		{
			// Once the event is completed, re-entering the area skips everything and the coroutine
			// ends at once.
			if (!StoryEventsData.EventCompleted(StoryEvent.Part3MetBonelord))
			{
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
				yield return new WaitForSeconds(1f);
				this.bonelordObj.SetActive(true);
				AudioController.Instance.PlaySound2D("trial_cave_intro#1", MixerGroup.None, 0.7f, 0f, null, null, null, null, false);
				yield return new WaitForSeconds(2f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("HoloMapBonelord1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				// The text object is looked up by name and may be absent, so both uses below are
				// null-checked.
				GameObject secretText = GameObject.Find("SecretText");
				if (secretText != null)
				{
					// The displayed string is the reversed character order of this literal.
					char[] array = "666$!!D207$!3408".ToCharArray();
					System.Array.Reverse(array);
					secretText.GetComponent<TextMesh>().text = new string(array);
					// The renderer is enabled only for the 0.25 s wait below, then disabled.
					secretText.GetComponent<Renderer>().enabled = true;
				}
				
				yield return new WaitForSeconds(0.25f);
				if (secretText != null)
				{
					secretText.GetComponent<Renderer>().enabled = false;
				}
				Singleton<VideoCameraRig>.Instance.PlayCameraAnim("shutoff");
				AudioController.Instance.PlaySound2D("beeper", MixerGroup.None, 1f, 0f, null, null, null, null, false).reverbZoneMix = 0f;
				yield return new WaitForSeconds(7f);
				// The Part3MetBonelord story event is passed to the voice-over call here.
				VoiceOverPlayer.Instance.PlayVoiceOver("What the fuck, man?", "VO_wtfman", VoiceOverPlayer.VOCameraAnim.MediumRefocus, StoryEvent.Part3MetBonelord);
				yield return new WaitForSeconds(2.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("HoloMapBonelord2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				yield return new WaitForSeconds(1f);
				this.bonelordObj.SetActive(false);
				AudioController.Instance.PlaySound2D("trial_cave_outro#1", MixerGroup.None, 0.7f, 0f, null, null, null, null, false);
				yield return new WaitForSeconds(3f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("HoloMapBonelord3", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				// Unlocking only after the last dialogue keeps the player from moving the view
				// mid-cutscene.
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				secretText = null;
			}
			yield break;
		}

		[SerializeField]
		private GameObject bonelordObj;
	}
}
