/*
 * Plays a video and then runs the credits with two music tracks. ActivateCreditsAfterVideo waits
 * for the footage, hides captions past 53 s and waits for the clip to end. It then shows the
 * credits, marks game completion and saves. PlayCreditsAudioTracks plays one track and waits for
 * it to stop, then shows the golly animation and fades in a second loop. ExitGolly plays that
 * animation's exit when the credits start fading out.
 */
using UnityEngine;
using System.Collections;
using DiskCardGame;
using UnityEngine.Video;

namespace DiskCardGame;

public class LukeMurderedScene : ManagedBehaviour
{
	[SerializeField]
	private VideoClipData lukeMurderedClip;

	[SerializeField]
	private CreditsDisplayer credits;

	[SerializeField]
	private GameObject gollyCreditsAnim;

	[Header("Debug")]
	[SerializeField]
	private bool skipVideo;

	/// <summary>
	/// Set by OnApplicationPause. The wait for the first credits track to end also requires this to
	/// be false.
	/// </summary>
	private bool appPaused;

	private void Start()
	{
		skipVideo = false;
		SaveManager.SaveToFile(true);
		if (skipVideo)
		{
			credits.gameObject.SetActive(true);
			StartCoroutine(PlayCreditsAudioTracks());
		}
		else
		{
			Singleton<VideoCameraRig>.Instance.PlayVideo(lukeMurderedClip, false, true, false, false);
			Singleton<VideoCameraRig>.Instance.CancelCameraAnim();
			StartCoroutine(ActivateCreditsAfterVideo());
		}
		// Subscribed on both paths, so ExitGolly runs whenever the credits fade out.
		credits.FadeOutStarted += ExitGolly;
		if (FinaleDeletionWindowManager.instance != null)
		{
			Object.Destroy(FinaleDeletionWindowManager.instance.gameObject);
		}
		Singleton<InteractionCursor>.Instance.SetEnabled(false);
		Singleton<InteractionCursor>.Instance.SetHidden(true);
	}

	private IEnumerator ActivateCreditsAfterVideo()
	{
		yield return new WaitUntil(() => Singleton<VideoCameraRig>.Instance.ViewingFootage);
		bool videoEnded = false;
		VideoPlayer player = Singleton<VideoCameraRig>.Instance.FootageController.VideoPlayer;
		player.loopPointReached += delegate
		{
			videoEnded = true;
		};
		// The caption hide fires independently once playback passes 53 s, while the coroutine
		// keeps waiting for the end.
		CustomCoroutine.WaitOnConditionThenExecute(() => player.time > 53.0, delegate
		{
			Singleton<VideoCameraRig>.Instance.FootageController.SetCCShown(false);
		});
		yield return new WaitWhile(() => !videoEnded);
		Singleton<VideoCameraRig>.Instance.FootageController.gameObject.SetActive(false);
		yield return new WaitForSeconds(2.5f);
		credits.gameObject.SetActive(true);
		Singleton<VideoCameraRig>.Instance.gameObject.SetActive(false);
		StartCoroutine(PlayCreditsAudioTracks());
		// Both completion events are set and then saved straight away.
		StoryEventsData.SetEventCompleted(StoryEvent.FullGameCompleted, false, true);
		StoryEventsData.SetEventCompleted(StoryEvent.ChapterSelectUnlocked, false, true);
		SaveManager.SaveToFile(true);
	}

	private IEnumerator PlayCreditsAudioTracks()
	{
		AudioController.Instance.SetLoopAndPlay("gbc_battle_magnificus", 0, false, true);
		yield return new WaitUntil(() => !AudioController.Instance.BaseLoopSource.isPlaying && !appPaused);
		yield return new WaitForSeconds(2f);
		gollyCreditsAnim.SetActive(true);
		AudioController.Instance.SetLoopAndPlay("part3_boss_golly_b", 0, true, true);
		// The second loop starts silent and is then faded up to full volume.
		AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
		AudioController.Instance.SetLoopVolume(1f, 5f, 0, true);
	}

	private void ExitGolly()
	{
		// Plays the exit only if the golly animation was already shown, meaning the second track
		// had started.
		if (gollyCreditsAnim.activeSelf)
		{
			gollyCreditsAnim.GetComponentInChildren<Animator>().Play("exit", 0, 0f);
		}
	}

	private void OnApplicationPause(bool pause)
	{
		appPaused = pause;
	}
}
