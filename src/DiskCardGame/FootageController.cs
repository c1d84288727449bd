/*
 * Runs the camera's footage player. PrepareClip loads a clip and its subtitles and starts
 * preparing it, and PlayWhenPrepared then waits until the player is ready before it shows the
 * controls, sets captions and starts playback, so PrepareClip must run first. The On...Pressed
 * handlers come from the player's buttons and change playback, playing a camera animation and a
 * sound for feedback. Each frame, ManagedUpdate moves the progress marker, writes the time code,
 * swaps subtitle text and polls button shortcuts. fastForwardMode and currentLine carry state
 * between the handlers and the per-frame updates.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace DiskCardGame;

public class FootageController : ManagedBehaviour
{
	[SerializeField]
	private Animator cameraAnim;

	[SerializeField]
	private VideoPlayer player;

	[SerializeField]
	private AudioSource audioSource;

	[SerializeField]
	private RenderTexture videoRenderTexture;

	[SerializeField]
	private AudioSource fastForwardAudioSource;

	[SerializeField]
	private GameObject controlsParent;

	[SerializeField]
	private GameObject subtitlesParent;

	[SerializeField]
	private TextMeshProUGUI subtitlesText;

	[SerializeField]
	private TextMeshProUGUI timeCode;

	[SerializeField]
	private Image playPauseImage;

	[SerializeField]
	private Image fastForwardImage;

	[SerializeField]
	private Sprite playSprite;

	[SerializeField]
	private Sprite pauseSprite;

	[SerializeField]
	private Sprite[] fastForwardSprites;

	[SerializeField]
	private RectTransform leftBarEdge;

	[SerializeField]
	private RectTransform rightBarEdge;

	[SerializeField]
	private RectTransform timeTracker;

	/// <summary>
	/// 0 is normal speed, and 1 and 2 are the two fast speeds; a third press wraps back to 0. It
	/// also indexes fastForwardSprites, so that array needs at least three entries.
	/// </summary>
	private int fastForwardMode;

	private SubtitleData subsData;

	/// <summary>
	/// The subtitle line whose text is on screen now, compared each frame so the text is rewritten
	/// only when the active line changes.
	/// </summary>
	private SubtitleData.SubtitleLine currentLine;

	public override bool UpdateWhenPaused => true;

	public VideoPlayer VideoPlayer => player;

	/// <summary>
	/// Playback position as a fraction of clip length, clamped to 0..1 so the marker never leaves
	/// the bar.
	/// </summary>
	private float NormalizedVideoTime => Mathf.Clamp01((float)player.time / (float)player.length);

	private void Start()
	{
		// When the clip reaches its end, OnVideoEnded pauses playback and clears fast forward.
		player.loopPointReached += OnVideoEnded;
	}

	public void PrepareClip(VideoClipData clipData)
	{
		// Routes audio track 0 to audioSource, rewinds to the start and begins asynchronous
		// preparation. The subtitles are stored here so UpdateSubtitles uses them once playback
		// starts; if they are null the text is blanked.
		player.EnableAudioTrack(0, true);
		player.SetTargetAudioSource(0, audioSource);
		player.clip = clipData.clip;
		player.time = 0.0;
		player.Prepare();
		subsData = clipData.subtitles;
	}

	public void PlayWhenPrepared(bool withControls, bool withCC)
	{
		// Controls and captions stay hidden while the clip prepares and reappear only in the
		// callback below.
		controlsParent.SetActive(value: false);
		SetCCShown(shown: false);
		// Release frees the render texture's hardware resources; Unity recreates it the next time
		// it is used.
		videoRenderTexture.Release();
		// The callback runs once player.isPrepared is true. Captions show only when the caller
		// asks for them and the saved option is also on.
		CustomCoroutine.WaitOnConditionThenExecute(() => player.isPrepared, delegate
		{
			controlsParent.SetActive(withControls);
			SetCCShown(withCC && GameOptions.Options.videoSubtitles);
			Play();
			ResetFastForward();
		});
	}

	public void OnCCPressed()
	{
		cameraAnim.Play("adjust_minor", 0, 0f);
		// The caption toggle is written to the saved options, so it persists, and the sound tells
		// the player whether it was turned on or off.
		GameOptions.Options.videoSubtitles = !GameOptions.Options.videoSubtitles;
		GameOptions.SaveOptions();
		SetCCShown(GameOptions.Options.videoSubtitles);
		AudioController.Instance.PlaySound2D(GameOptions.Options.videoSubtitles ? "videocam_press" : "videocam_jumpback", MixerGroup.VideoCam, 0.5f);
	}

	public void SetCCShown(bool shown)
	{
		subtitlesParent.SetActive(shown);
	}

	public void OnPlayPausePressed()
	{
		cameraAnim.Play("adjust_minor", 0, 0f);
		// Any play or pause press cancels fast forward first.
		ResetFastForward();
		if (player.isPaused)
		{
			Play();
			// After resuming, the playhead moves back by about a hundredth of a second.
			player.time -= 0.009999999776482582;
			AudioController.Instance.PlaySound2D("videocam_press", MixerGroup.VideoCam, 0.5f);
		}
		else
		{
			Pause();
			AudioController.Instance.PlaySound2D("videocam_jumpback", MixerGroup.VideoCam, 0.5f);
		}
	}

	public void OnFastForwardPressed()
	{
		// Play resets the speed to 1, and the speed for the new mode is set at the end of this
		// method.
		Play();
		// Each press steps the mode 0→1→2, and a third press makes it 3, which takes the reset
		// branch back to 0.
		fastForwardMode++;
		if (fastForwardMode > 2)
		{
			ResetFastForward();
			cameraAnim.Play("adjust_minor", 0, 0f);
		}
		else if (fastForwardMode == 2)
		{
			fastForwardAudioSource.enabled = true;
			fastForwardAudioSource.pitch = 1.2f;
			cameraAnim.Play("fastforward_faster", 0, 0f);
		}
		else
		{
			fastForwardAudioSource.enabled = true;
			fastForwardAudioSource.pitch = 0.9f;
			cameraAnim.Play("fastforward", 0, 0f);
		}
		SetFastForwardSprite(fastForwardMode);
		// Speed is 1 + mode × 3.5: mode 1 gives 4.5x, mode 2 gives 8x, and mode 0 after a wrap
		// gives 1x.
		player.playbackSpeed = 1f + (float)fastForwardMode * 3.5f;
	}

	public void OnRewindPressed()
	{
		cameraAnim.Play("adjust", 0, 0f);
		ResetFastForward();
		Play();
		// Rewind resumes at normal speed and jumps back 2.5 seconds from the current position.
		player.time -= 2.5;
		AudioController.Instance.PlaySound2D("videocam_jumpback", MixerGroup.VideoCam, 0.5f);
	}

	public void OnStopPressed()
	{
		// The rig switches to footage browsing, which hides the player UI.
		Singleton<VideoCameraRig>.Instance.StopVideo();
		AudioController.Instance.PlaySound2D("videocam_jumpback", MixerGroup.VideoCam, 0.5f);
	}

	public override void ManagedUpdate()
	{
		// Runs every frame in this order: marker, time code, subtitles, then button shortcuts.
		UpdateTrackerPosition();
		UpdateTimeCode();
		UpdateSubtitles();
		UpdateButtonShortcuts();
	}

	private void UpdateButtonShortcuts()
	{
		// Shortcuts work only while the controls are shown, so clips played with withControls
		// false ignore them.
		if (!controlsParent.activeInHierarchy)
		{
			return;
		}
		// Menu, AltMenu or Cancel stop the video, and EndTurn toggles play and pause.
		if (InputButtons.GetButtonDown(Button.Menu) || InputButtons.GetButtonDown(Button.AltMenu) || InputButtons.GetButtonDown(Button.Cancel))
		{
			OnStopPressed();
		}
		if (InputButtons.GetButtonDown(Button.EndTurn))
		{
			OnPlayPausePressed();
		}
	}

	private void UpdateTrackerPosition()
	{
		// Linear interpolation between the bar edges. For example, edges at x = -100 and 100 at
		// half the clip put the marker at 0.
		float x = leftBarEdge.localPosition.x + (rightBarEdge.localPosition.x - leftBarEdge.localPosition.x) * NormalizedVideoTime;
		timeTracker.localPosition = new Vector2(x, timeTracker.localPosition.y);
	}

	private void UpdateTimeCode()
	{
		// Worked example for time 75.37: minutes = 1, seconds = 15.37, fraction = 0.37, which
		// formats as ".37" and has its dot removed, giving "00:01:15:37".
		float minutes = Mathf.Floor((float)player.time / 60f);
		float seconds = (float)player.time - minutes * 60f;
		float fraction = (float)player.time - Mathf.Floor(seconds) - minutes * 60f;
		timeCode.text = "00:" + minutes.ToString("00") + ":" + Mathf.Floor(seconds).ToString("00") + ":" + fraction.ToString(".00").Replace(".", "");
	}

	private void UpdateSubtitles()
	{
		if (subsData != null)
		{
			SubtitleData.SubtitleLine lineAtTime = subsData.GetLineAtTime((float)player.time);
			// The non-short-circuit | evaluates both sides. Text is rewritten when the line
			// changes and also on every frame with no active line, which keeps it blank.
			if ((currentLine != lineAtTime) | (lineAtTime == null))
			{
				string subtitle = "";
				if (lineAtTime != null)
				{
					// The localization ID is used only for non-English languages and only when it
					// is set; otherwise the line's own text goes through Translate.
					if (Localization.CurrentLanguage != Language.English && !string.IsNullOrEmpty(lineAtTime.locId))
					{
						subtitle = Localization.TranslateWithID(lineAtTime.locId);
					}
					else
					{
						subtitle = Localization.Translate(lineAtTime.line);
					}
				}
				subtitlesText.text = subtitle;
				currentLine = lineAtTime;
			}
		}
		else
		{
			// With no subtitles asset, the text is cleared every frame.
			subtitlesText.text = "";
			currentLine = null;
		}
	}

	private void Play()
	{
		// audioSource is enabled with playback and disabled on Pause. Play also restores normal
		// speed and shows the pause icon.
		audioSource.enabled = true;
		player.Play();
		player.playbackSpeed = 1f;
		playPauseImage.sprite = pauseSprite;
	}

	private void Pause()
	{
		audioSource.enabled = false;
		player.Pause();
		playPauseImage.sprite = playSprite;
	}

	/// <summary>
	/// ResetFastForward leaves playbackSpeed unchanged; normal speed comes back only through Play.
	/// </summary>
	private void ResetFastForward()
	{
		fastForwardMode = 0;
		SetFastForwardSprite(0);
		fastForwardAudioSource.enabled = false;
	}

	private void SetFastForwardSprite(int spriteIndex)
	{
		fastForwardImage.sprite = fastForwardSprites[spriteIndex];
	}

	private void OnVideoEnded(VideoPlayer player)
	{
		cameraAnim.Play("adjust_minor", 0, 0f);
		ResetFastForward();
		Pause();
	}

	private void OnApplicationPause(bool pause)
	{
		// While the runInBackground option is off, losing focus pauses the video and regaining
		// focus calls Play.
		if (!GameOptions.Options.runInBackground)
		{
			if (pause)
			{
				Pause();
			}
			else
			{
				Play();
			}
		}
	}
}
