/*
 * Shows the drone animation once the save holds more than four past runs and the drone hasn't been
 * seen yet. Entering the nav zone glitches the screen, hides the drone and marks it seen, so it
 * won't appear again.
 */
using UnityEngine;
using UnityEngine.UI;
using DiskCardGame;

namespace DiskCardGame;

public class PhotographerDroneEvent : ManagedBehaviour
{
	[SerializeField]
	private GameObject anim;

	private void Start()
	{
		if (SaveManager.SaveFile.pastRuns.Count > 4 && !StoryEventsData.EventCompleted(StoryEvent.PhotoDroneSeenInCabin))
		{
			anim.SetActive(value: true);
		}
		else
		{
			anim.SetActive(value: false);
		}
	}

	public void OnEnteredNavZone()
	{
		if (anim.activeSelf)
		{
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.2f);
			AudioController.Instance.PlaySound2D("glitch");
			anim.SetActive(value: false);
			StoryEventsData.SetEventCompleted(StoryEvent.PhotoDroneSeenInCabin);
		}
	}
}
