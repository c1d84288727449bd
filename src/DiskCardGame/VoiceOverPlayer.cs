/*
 * Plays voice-over audio with a subtitle shown on the camera overlay. The overload that takes a
 * story event plays only once per event and can start a refocus camera animation first.
 */
using System;
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class VoiceOverPlayer : ManagedBehaviour
{
	public enum VOCameraAnim
	{
		None,
		ShortRefocus,
		MediumRefocus
	}

	[SerializeField]
	private GameObject subtitlesParent;

	[SerializeField]
	private TextMeshProUGUI subtitlesText;

	/// <summary>
	/// Reached through the camera rig's reference, not through its own singleton.
	/// </summary>
	public static VoiceOverPlayer Instance => Singleton<VideoCameraRig>.Instance.VOPlayer;

	public void PlayVoiceOver(string subtitleText, string audioId)
	{
		AudioSource audioObj = AudioController.Instance.PlaySound2D(audioId, MixerGroup.VoiceOver);
		audioObj.reverbZoneMix = 0f;
		// DontDestroyOnLoad keeps the clip playing across scene loads. The subtitle is hidden once
		// the audio object is destroyed and compares equal to null.
		UnityEngine.Object.DontDestroyOnLoad(audioObj.gameObject);
		// The subtitle shows only if the video subtitles option is on.
		subtitlesParent.SetActive(GameOptions.Options.videoSubtitles);
		CustomCoroutine.WaitOnConditionThenExecute(() => audioObj == null, delegate
		{
			subtitlesParent.SetActive(value: false);
		});
		subtitlesText.SetText(Localization.Translate(subtitleText));
	}

	public void PlayVoiceOver(string subtitleText, string audioId, VOCameraAnim anim, StoryEvent storyEvent)
	{
		// The event is marked completed before playback, so later calls for the same event do
		// nothing. VOCameraAnim.None plays no camera animation.
		if (!StoryEventsData.EventCompleted(storyEvent))
		{
			switch (anim)
			{
			case VOCameraAnim.ShortRefocus:
				Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
				break;
			case VOCameraAnim.MediumRefocus:
				Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
				break;
			}
			StoryEventsData.SetEventCompleted(storyEvent);
			PlayVoiceOver(subtitleText, audioId);
		}
	}
}
