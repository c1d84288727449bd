/*
 * Acts as a state machine for the camera's on-screen OS: recording view, footage menu, video
 * player, chapter select, boot screens and camera animations. Every transition goes through
 * SwitchToState, which hides all screen parents, shows the battery UI, then turns on only what the
 * new state needs and plays an optional transition animation. The boot sequences chain states on
 * timers, and the footage and chapter menus call back into the Enter and Exit methods.
 * EnterCameraUI and ExitCameraUI swap between the OS cursor and the in-game interaction cursor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame;

public class VideoCameraRig : Singleton<VideoCameraRig>
{
	/// <summary>
	/// Only SwitchToState assigns the current state.
	/// </summary>
	private enum State
	{
		Recording,
		BrowsingFootage,
		PlayingFootage,
		ChapterSelectAvailable,
		ChapterSelect,
		CamAnimation,
		LogoScreen,
		BatteryChargedScreen,
		NewMemoryCardScreen
	}

	[SerializeField]
	private Animator mainAnim;

	[SerializeField]
	private FootageController footageController;

	[SerializeField]
	private VoiceOverPlayer voiceOverPlayer;

	[SerializeField]
	private GameObject recordingParent;

	[SerializeField]
	private VideoFootageMenu footageMenu;

	[SerializeField]
	private GameObject footagePlayerParent;

	[SerializeField]
	private ChapterSelectMenu chapterSelectMenu;

	[SerializeField]
	private GameObject logoScreenParent;

	[SerializeField]
	private GameObject batteryChargedScreenParent;

	[SerializeField]
	private GameObject newMemoryCardScreenParent;

	[SerializeField]
	private GameObject batteryUI;

	[SerializeField]
	private Image batteryImage;

	[SerializeField]
	private Sprite[] batterySprites;

	[SerializeField]
	private AudioSource fastForwardAudio;

	private State state;

	public bool ViewingFootage
	{
		get
		{
			// True only while browsing or playing footage.
			if (state != State.BrowsingFootage)
			{
				return state == State.PlayingFootage;
			}
			return true;
		}
	}

	public FootageController FootageController => footageController;

	public VoiceOverPlayer VOPlayer => voiceOverPlayer;

	public void PlayLogoAnimation()
	{
		// Hides the OS cursor, shows the logo, and after 10 seconds opens footage batch 0.
		Cursor.visible = false;
		PlayOSStartSound();
		SwitchToState(State.LogoScreen);
		CustomCoroutine.WaitThenExecute(10f, delegate
		{
			EnterFootageMenu(0);
			PlayOSStingSound();
		}, waitIfPaused: false);
	}

	public void PlayRechargedAnimation()
	{
		Cursor.visible = false;
		PlayOSStartSound();
		SwitchToState(State.LogoScreen);
		// Both timers start at once, so the battery screen appears at 8 s and footage batch 1
		// opens at 12 s, leaving the battery screen up for 4 s.
		CustomCoroutine.WaitThenExecute(8f, delegate
		{
			SwitchToState(State.BatteryChargedScreen);
			PlayOSStingSound();
		}, waitIfPaused: false);
		CustomCoroutine.WaitThenExecute(12f, delegate
		{
			EnterFootageMenu(1);
			PlayOSStingSound();
		}, waitIfPaused: false);
	}

	public void PlayNewMemoryCardAnimation()
	{
		Cursor.visible = false;
		PlayOSStartSound();
		SwitchToState(State.LogoScreen);
		// The same timing as the recharge sequence, but it shows the new memory card screen and
		// then footage batch 2.
		CustomCoroutine.WaitThenExecute(8f, delegate
		{
			SwitchToState(State.NewMemoryCardScreen);
			PlayOSStingSound();
		}, waitIfPaused: false);
		CustomCoroutine.WaitThenExecute(12f, delegate
		{
			EnterFootageMenu(2);
			PlayOSStingSound();
		}, waitIfPaused: false);
	}

	public void PlayRebootAfterFinaleAnimation()
	{
		// Unlike the other boot sequences, this one does not change cursor visibility. It ends in
		// chapter select with the exit button disabled.
		PlayOSStartSound();
		SwitchToState(State.LogoScreen);
		CustomCoroutine.WaitThenExecute(8f, delegate
		{
			chapterSelectMenu.DisableExitButton();
			SwitchToState(State.ChapterSelect);
			PlayOSStingSound();
		}, waitIfPaused: false);
	}

	public void PlayFastForwardAnim()
	{
		SwitchToState(State.CamAnimation);
		mainAnim.Play("fastforward", 0, 0f);
		// The fast-forward audio runs until StopFastForward, which snaps the animator to
		// record_instant and leaves the state unchanged.
		fastForwardAudio.enabled = true;
	}

	public void StopFastForward()
	{
		mainAnim.Play("record_instant", 0, 0f);
		fastForwardAudio.enabled = false;
	}

	public void PlayBatteryAnim(string animId)
	{
		SetBatteryUIShown(shown: true);
		// The battery UI is shown before its own Animator plays the clip from the start.
		batteryUI.GetComponent<Animator>().Play(animId, 0, 0f);
	}

	public void SetBatterySprite(int spriteIndex)
	{
		// spriteIndex must be a valid index into batterySprites.
		batteryImage.sprite = batterySprites[spriteIndex];
	}

	public void PlayCameraAnim(string animId)
	{
		SwitchToState(State.CamAnimation);
		mainAnim.Play(animId, 0, 0f);
	}

	public void CancelCameraAnim()
	{
		// Normalized time 1 jumps the transition clip straight to its last frame.
		mainAnim.Play("transition", 0, 1f);
	}

	public void EndRedactedAnimation()
	{
		mainAnim.Play("redacted_end", 0, 0f);
	}

	public void PlayVideo(VideoClipData clipData, bool withControls, bool withCC, bool prePrepared = false, bool playCameraAnimation = true)
	{
		// prePrepared lets a caller that has already called PrepareClip skip reloading;
		// PlayWhenPrepared still waits for the player to be prepared.
		SwitchToState(State.PlayingFootage, playCameraAnimation);
		if (!prePrepared)
		{
			footageController.PrepareClip(clipData);
		}
		footageController.PlayWhenPrepared(withControls, withCC);
	}

	public void StopVideo()
	{
		SwitchToState(State.BrowsingFootage);
	}

	public void EnterFootageMenu(int clipsBatch)
	{
		EnterCameraUI();
		SwitchToState(State.BrowsingFootage);
		footageMenu.DisplayBatch(clipsBatch);
	}

	public void ExitFootageMenu()
	{
		// In the start scene, leaving the footage menu goes to chapter select; anywhere else it
		// returns to the recording view and the in-game cursor.
		if (SceneLoader.ActiveSceneName == SceneLoader.StartSceneName)
		{
			EnterChapterSelect();
		}
		else
		{
			ExitCameraUI();
		}
	}

	public void OnChapterSelectClipsButtonPressed(int clipsBatch)
	{
		AudioController.Instance.PlaySound2D("videocam_press", MixerGroup.VideoCam, 0.5f);
		EnterFootageMenu(clipsBatch);
	}

	public void EnterChapterSelect()
	{
		EnterCameraUI();
		SwitchToState(State.ChapterSelect);
		// The audio loop stays paused while chapter select is open, and ExitChapterSelect resumes
		// it.
		AudioController.Instance.SetLoopPaused(paused: true);
	}

	public void ExitChapterSelect()
	{
		ExitCameraUI();
		AudioController.Instance.SetLoopPaused(paused: false);
		AudioController.Instance.PlaySound2D("videocam_jumpback", MixerGroup.VideoCam, 0.5f);
	}

	public void SetBatteryUIShown(bool shown)
	{
		batteryUI.SetActive(shown);
	}

	private void EnterCameraUI()
	{
		// Disables and hides the in-game interaction cursor and shows the OS cursor for menu
		// navigation.
		InteractionCursor.Instance.SetEnabled(enabled: false);
		InteractionCursor.Instance.SetHidden(hidden: true);
		Cursor.visible = true;
	}

	private void ExitCameraUI()
	{
		// Reverses EnterCameraUI, then returns to the Recording state with its record animation
		// and re-enables FrameLoopManager iteration.
		Cursor.visible = false;
		InteractionCursor.Instance.SetHidden(hidden: false);
		InteractionCursor.Instance.SetEnabled(enabled: true);
		SwitchToState(State.Recording);
		FrameLoopManager.Instance.SetIterationDisabled(disabled: false);
	}

	private void DeactivateUIParents()
	{
		// Hides every screen parent so each state can turn on only its own.
		recordingParent.SetActive(value: false);
		footageMenu.gameObject.SetActive(value: false);
		footagePlayerParent.SetActive(value: false);
		chapterSelectMenu.gameObject.SetActive(value: false);
		logoScreenParent.SetActive(value: false);
		batteryChargedScreenParent.SetActive(value: false);
		newMemoryCardScreenParent.SetActive(value: false);
	}

	private void PlayOSStartSound()
	{
		AudioController.Instance.PlaySound2D("videocam_os_start", MixerGroup.VideoCam, 0.6f);
	}

	private void PlayOSStingSound()
	{
		AudioController.Instance.PlaySound2D("videocam_os_sting", MixerGroup.VideoCam, 0.75f);
	}

	private void SwitchToState(State newState, bool playCameraAnimation = true)
	{
		// The battery UI is shown by default; LogoScreen, CamAnimation and ChapterSelect hide it
		// again below.
		DeactivateUIParents();
		SetBatteryUIShown(shown: true);
		mainAnim.enabled = true;
		switch (newState)
		{
		case State.LogoScreen:
			if (playCameraAnimation)
			{
				// The logo screen jumps the transition to its end (normalized time 1), while
				// browsing, playback and chapter select start it from 0.
				mainAnim.Play("transition", 0, 1f);
			}
			logoScreenParent.SetActive(value: true);
			recordingParent.SetActive(value: false);
			SetBatteryUIShown(shown: false);
			break;
		case State.BatteryChargedScreen:
			batteryChargedScreenParent.SetActive(value: true);
			break;
		case State.NewMemoryCardScreen:
			newMemoryCardScreenParent.SetActive(value: true);
			break;
		case State.CamAnimation:
			recordingParent.SetActive(value: false);
			SetBatteryUIShown(shown: false);
			break;
		case State.Recording:
			if (playCameraAnimation)
			{
				mainAnim.Play("record", 0, 0f);
			}
			recordingParent.SetActive(value: true);
			break;
		case State.BrowsingFootage:
			if (playCameraAnimation)
			{
				mainAnim.Play("transition", 0, 0f);
			}
			footageMenu.gameObject.SetActive(value: true);
			break;
		case State.PlayingFootage:
			if (playCameraAnimation)
			{
				mainAnim.Play("transition", 0, 0f);
			}
			footagePlayerParent.SetActive(value: true);
			break;
		case State.ChapterSelect:
			SetBatteryUIShown(shown: false);
			if (playCameraAnimation)
			{
				mainAnim.Play("transition", 0, 0f);
			}
			chapterSelectMenu.gameObject.SetActive(value: true);
			break;
		}
		// The state is stored only after the UI has been updated.
		state = newState;
	}

	public override void ManagedUpdate()
	{
		// In the start scene of a non-demo build, holding LeftShift or LeftControl together with A
		// and S opens chapter select. GetKey stays true while the keys are held, so
		// EnterChapterSelect repeats every frame.
		if (SceneLoader.ActiveSceneName == SceneLoader.StartSceneName && !ScriptDefines.STEAM_DEMO)
		{
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S))
			{
				EnterChapterSelect();
			}
			if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S))
			{
				EnterChapterSelect();
			}
		}
	}
}
