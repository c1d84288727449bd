/*
 * Footage selection screen. It fills its buttons from one batch of clips, remembers that batch,
 * and passes the chosen clip to the camera rig for playback with controls and captions. The exit
 * prompt either hands control back to the rig or hides itself again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class VideoFootageMenu : MonoBehaviour
{
	[Serializable]
	public class FootageBatch
	{
		public List<VideoClipData> clipsData;
	}

	[SerializeField]
	private List<FootageBatch> clipsBatches;

	[SerializeField]
	private List<VideoFootageButton> footageButtons;

	[SerializeField]
	private GameObject exitPrompt;

	private int batchIndex;

	public void ShowExitPrompt()
	{
		exitPrompt.SetActive(value: true);
		AudioController.Instance.PlaySound2D("videocam_jumpback", MixerGroup.VideoCam, 0.5f);
	}

	public void OnExitConfirmed()
	{
		AudioController.Instance.PlaySound2D("videocam_jumpback", MixerGroup.VideoCam, 0.5f);
		Singleton<VideoCameraRig>.Instance.ExitFootageMenu();
	}

	public void OnExitCancelled()
	{
		AudioController.Instance.PlaySound2D("videocam_negate", MixerGroup.VideoCam, 0.5f);
		HideExitPrompt();
	}

	public void DisplayBatch(int batchIndex)
	{
		HideExitPrompt();
		// Button i shows clip i of the batch, so every batch needs at least as many clips as there
		// are buttons.
		for (int i = 0; i < footageButtons.Count; i++)
		{
			footageButtons[i].ShowClipData(clipsBatches[batchIndex].clipsData[i]);
		}
		// The stored batch index is what OnFootageSelected uses to resolve button presses.
		this.batchIndex = batchIndex;
	}

	public void OnFootageSelected(int index)
	{
		AudioController.Instance.PlaySound2D("videocam_press", MixerGroup.VideoCam, 0.5f);
		// index refers to the batch most recently shown by DisplayBatch.
		Singleton<VideoCameraRig>.Instance.PlayVideo(clipsBatches[batchIndex].clipsData[index], withControls: true, withCC: true);
	}

	private void HideExitPrompt()
	{
		exitPrompt.SetActive(value: false);
	}
}
