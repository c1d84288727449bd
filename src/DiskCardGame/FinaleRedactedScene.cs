/*
 * Runs the scripted finale scene as two chained coroutines. On start it saves and unlocks an
 * achievement. SceneSequence turns each screen-edge wrap into a glitch, stages a woodcarver
 * dialogue whose portrait and textbox glitch away, and fades in an audio source a step louder
 * after each later wrap. OldDataScreenSequence then removes the player, lets cursor distance to a
 * card drive volume and camera shake, and waits for a click. After the click it tears down the
 * cursor and deletion window, shows an unpacking window, opens data windows with redaction bars,
 * plays a prepared video and loads the credits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Video;
using DiskCardGame;
using GBC;
using Pixelplacement;

namespace DiskCardGame
{
	public class FinaleRedactedScene : ManagedBehaviour
	{
		[SerializeField]
		private GameObject woodcarverEvent;

		[SerializeField]
		private Transform woodcarverNPC;

		[SerializeField]
		private ScreenEdgesWrapMovement movementWrap;

		[SerializeField]
		private MainInputInteractable oldDataInteractable;

		[SerializeField]
		private List<Transform> oldDataWindows;

		[SerializeField]
		private List<GameObject> redactedBars;

		[SerializeField]
		private AudioSource oldDataAudio;

		[SerializeField]
		private Transform textboxSprite;

		[SerializeField]
		private Transform textboxPortrait;

		[SerializeField]
		private FinaleDeletionWindow unpackingWindow;

		[SerializeField]
		private VideoClipData hammerSmashVideoClip;

		[Header("Debug")]
		[SerializeField]
		private bool skipToOldDataScreen;

		/// <summary>
		/// The three volume steps the old-data audio fades to: after the woodcarver leaves, then
		/// after each of the next two wraps. The fade calls below use matching literal values.
		/// </summary>
		private const float OLDDATA_AUDIO_VOLUME_1 = 0.05f;

		private const float OLDDATA_AUDIO_VOLUME_2 = 0.1f;

		private const float OLDDATA_AUDIO_VOLUME_3 = 0.25f;

		private void Start()
		{
			// Saving and the achievement unlock both happen on scene entry, before any sequence
			// runs. The woodcarver event stays off until after the second glitch.
			SaveManager.SaveToFile(true);
			AchievementManager.Unlock(Achievement.STORY_PROGRESS_9);
			woodcarverEvent.SetActive(false);
			skipToOldDataScreen = false;
			if (skipToOldDataScreen)
			{
				StartCoroutine(OldDataScreenSequence());
			}
			else
			{
				StartCoroutine(SceneSequence());
			}
		}

		private IEnumerator SceneSequence()
		{
			// The player object stays inactive until any key is pressed, so nothing moves while
			// the deletion window manager progresses.
			Singleton<InteractionCursor>.Instance.SetHidden(true);
			Singleton<PlayerMovementController>.Instance.gameObject.SetActive(false);
			FinaleDeletionWindowManager.instance.ProgressToCompletion(1f, 60f);
			yield return new WaitUntil(() => Input.anyKey);
			Singleton<PlayerMovementController>.Instance.gameObject.SetActive(true);
			// The player is placed at the south edge and auto-moved half a unit upward before the
			// cursor is shown again.
			movementWrap.PositionPlayerAtEdge(LookDirection.South);
			yield return Singleton<PlayerMovementController>.Instance.AutoMove(Vector2.up * 0.5f);
			Singleton<InteractionCursor>.Instance.SetHidden(false);
			// One flag serves every wrap wait. The handler only ever sets it to true and is never
			// removed, so the flag must be reset to false before each new WaitUntil, or that wait
			// would pass at once.
			bool reachedEdge = false;
			movementWrap.wrappedFromDirection += delegate
			{
				reachedEdge = true;
			};
			yield return new WaitUntil(() => reachedEdge);
			Glitch();
			reachedEdge = false;
			yield return new WaitUntil(() => reachedEdge);
			Glitch();
			woodcarverEvent.SetActive(true);
			// Waits for the dialogue to start, so the timers count from its first line. The
			// portrait glitches at 2.5 s and the textbox at 5 s.
			yield return new WaitUntil(() => Singleton<DialogueHandler>.Instance.Playing);
			yield return new WaitForSeconds(2.5f);
			GlitchOutAssetEffect.GlitchSprite(textboxPortrait.transform, true);
			yield return new WaitForSeconds(2.5f);
			GlitchOutAssetEffect.GlitchSprite(textboxSprite.transform, true);
			yield return new WaitWhile(() => Singleton<DialogueHandler>.Instance.Playing);
			GlitchOutAssetEffect.GlitchSprite(woodcarverNPC, false);
			oldDataAudio.enabled = true;
			// Volume is zeroed before enabling the fade so it rises from silence to 0.05.
			oldDataAudio.volume = 0f;
			AudioController.Instance.FadeSourceVolume(oldDataAudio, 0.05f, 0.5f, true);
			reachedEdge = false;
			yield return new WaitUntil(() => reachedEdge);
			Glitch();
			AudioController.Instance.FadeSourceVolume(oldDataAudio, 0.1f, 0.5f, true);
			reachedEdge = false;
			yield return new WaitUntil(() => reachedEdge);
			Glitch();
			AudioController.Instance.FadeSourceVolume(oldDataAudio, 0.25f, 0.5f, true);
			yield return OldDataScreenSequence();
		}

		private IEnumerator OldDataScreenSequence()
		{
			// The clip is prepared first so it has the whole sequence to load before PlayVideo is
			// called.
			Singleton<VideoCameraRig>.Instance.FootageController.PrepareClip(hammerSmashVideoClip);
			oldDataInteractable.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.25f);
			Singleton<PlayerMovementController>.Instance.Stop();
			Singleton<PlayerMovementController>.Instance.enabled = false;
			// The player glitches away below, so the wrap stops reading its position.
			movementWrap.enabled = false;
			yield return new WaitForSeconds(1f);
			GlitchOutAssetEffect.GlitchSprite(Singleton<PlayerMovementController>.Instance.transform, true);
			// CursorDistanceEffects loops forever, so its handle is kept and stopped explicitly
			// once the card is clicked.
			Coroutine shakeCoroutine = StartCoroutine(CursorDistanceEffects());
			bool cardClicked = false;
			oldDataInteractable.CursorSelectStarted += delegate
			{
				cardClicked = true;
			};
			yield return new WaitUntil(() => cardClicked);
			PauseMenu.pausingDisabled = true;
			StopCoroutine(shakeCoroutine);
			oldDataAudio.enabled = false;
			yield return new WaitForEndOfFrame();
			// The shake is stopped a frame after its coroutine, and the camera is put back at the
			// origin a frame later, so no offset from the last shake remains.
			Singleton<GBC.CameraEffects>.Instance.StopShake();
			yield return new WaitForEndOfFrame();
			Singleton<GBC.CameraEffects>.Instance.transform.position = Vector3.zero;
			Singleton<InteractionCursor>.Instance.SetEnabled(false);
			GlitchOutAssetEffect.GlitchSprite(Singleton<InteractionCursor>.Instance.transform, true);
			Singleton<InteractionCursor>.Instance.DisableTrailEffect();
			yield return new WaitForSeconds(0.25f);
			// The deletion window manager is destroyed here. LukeMurderedScene destroys it again
			// only if it still exists.
			Destroy(FinaleDeletionWindowManager.instance.gameObject);
			yield return new WaitForSeconds(0.25f);
			AudioController.Instance.PlaySound2D("archivist_file_window_close", MixerGroup.None, 1f, 0f, new AudioParams.Pitch(1.1f));
			unpackingWindow.gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();
			unpackingWindow.ProgressToCompletionAmount(1f, 2f);
			yield return new WaitForSeconds(2f);
			unpackingWindow.gameObject.SetActive(false);
			// The returned source is kept so its playback time can be moved once the video is
			// prepared.
			AudioSource redactedAudio = AudioController.Instance.PlaySound2D("finale_redacted");
			CustomCoroutine.WaitThenExecute(0.5f, delegate
			{
				Singleton<VideoCameraRig>.Instance.PlayCameraAnim("redacted");
			});
			StartCoroutine(OpenOldDataWindows());
			// This wait runs alongside OpenOldDataWindows, which spends 0.5 s on each window.
			yield return new WaitForSeconds(12.3f);
			Singleton<VideoCameraRig>.Instance.PlayVideo(hammerSmashVideoClip, false, false, true);
			redactedBars.ForEach(delegate(GameObject x)
			{
				x.SetActive(false);
			});
			yield return new WaitUntil(() => Singleton<VideoCameraRig>.Instance.FootageController.VideoPlayer.isPrepared);
			// Moves the redacted track to 12.5 s, 0.2 s past the 12.3 s already waited.
			redactedAudio.time = 12.5f;
			yield return new WaitUntil(() => Singleton<VideoCameraRig>.Instance.ViewingFootage);
			Singleton<VideoCameraRig>.Instance.EndRedactedAnimation();
			bool videoEnded = false;
			Singleton<VideoCameraRig>.Instance.FootageController.VideoPlayer.loopPointReached += delegate
			{
				videoEnded = true;
			};
			// The credits load 13 s after the clip reaches its loop point.
			yield return new WaitWhile(() => !videoEnded);
			yield return new WaitForSeconds(13f);
			SceneLoader.Load("Credits");
		}

		/// <summary>
		/// index becomes 1-based before use. Each window plays a sound at volume 1 − 0.02·index and
		/// pitch 0.75 + 0.025·index; the fifth window gets 0.9 and 0.875. Camera shake is
		/// 0.005·index, so 0.025 for the fifth. Bars 0, 2, 1 and 3 appear at windows 1, 6, 9 and
		/// 12, which needs at least four bars in the list.
		/// </summary>
		private IEnumerator OpenOldDataWindows()
		{
			int index = 0;
			foreach (Transform window in oldDataWindows)
			{
				index++;
				window.gameObject.SetActive(true);
				AudioController.Instance.PlaySound2D("archivist_file_window_close", MixerGroup.None, 1f - 0.02f * (float)index, 0f, new AudioParams.Pitch(0.75f + 0.025f * (float)index));
				// The original scale is read before zeroing so the 0.2 s tween grows the window
				// back to it.
				Vector2 localScale = window.localScale;
				window.localScale = Vector2.zero;
				Tween.LocalScale(window, localScale, 0.2f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
				yield return new WaitForSeconds(0.25f);
				Singleton<GBC.CameraEffects>.Instance.StopShake();
				Singleton<GBC.CameraEffects>.Instance.Shake(0.005f * (float)index, 100f);
				switch (index)
				{
				case 1:
					redactedBars[0].SetActive(true);
					break;
				case 6:
					redactedBars[2].SetActive(true);
					break;
				case 9:
					redactedBars[1].SetActive(true);
					break;
				case 12:
					redactedBars[3].SetActive(true);
					break;
				}
				yield return new WaitForSeconds(0.25f);
			}
		}

		/// <summary>
		/// Volume is 1 − 0.35·distance, clamped between 0.25 and a ceiling that starts at 0.25 and
		/// rises 0.5 per second. After 1 s the ceiling is 0.75, so a cursor at distance 1 gives
		/// 0.65. Every 0.1 s the shake is reissued at 0.05 − 0.075·distance, clamped to 0–0.05,
		/// which reaches zero once the distance is about 0.67 or more. The loop never exits by
		/// itself.
		/// </summary>
		private IEnumerator CursorDistanceEffects()
		{
			float timer = 0f;
			float maxAudioVolume = 0.25f;
			while (true)
			{
				float cursorDistance = Vector2.Distance(Singleton<InteractionCursor>.Instance.transform.position, oldDataInteractable.transform.position);
				maxAudioVolume += Time.deltaTime * 0.5f;
				oldDataAudio.volume = Mathf.Clamp(1f - cursorDistance * 0.35f, 0.25f, maxAudioVolume);
				timer += Time.deltaTime;
				if (timer > 0.1f)
				{
					Singleton<GBC.CameraEffects>.Instance.StopShake();
					Singleton<GBC.CameraEffects>.Instance.Shake(Mathf.Clamp(0.05f - cursorDistance * 0.075f, 0f, 0.05f), 100f);
					timer = 0f;
				}
				yield return new WaitForEndOfFrame();
			}
		}

		private void Glitch()
		{
			// Plays the glitch sound and sets the screen glitch effect to full intensity; every
			// wrap in SceneSequence calls this.
			AudioController.Instance.PlaySound2D("glitch");
			Singleton<GBC.CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.3f);
		}
	}
}
