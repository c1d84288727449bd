/*
 * Drives a combination safe: each update it compares every spinning lock's position with the
 * matching correct position and opens the door once all of them match. Opening records SafeOpened
 * in story data, so a later Start reopens the door instantly at the end of its open animation.
 * Interior objects are activated but kept disabled for two seconds, and every lock is disabled.
 * While the safe is still shut after the tutorial run, in first-person state, the door plays its
 * banging animation, and zooming in can trigger a goo hint dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using DiskCardGame;

namespace DiskCardGame;

public class SafeInteractable : ZoomInteractable
{
	[Title("Safe", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private List<SpinningLockInteractable> locks;

	[SerializeField]
	private List<int> correctLockPositions;

	[SerializeField]
	private List<MainInputInteractable> interiorObjects = new List<MainInputInteractable>();

	[SerializeField]
	private Animator doorAnim;

	private bool locked = true;

	private void Start()
	{
		if (StoryEventsData.EventCompleted(StoryEvent.SafeOpened))
		{
			OpenDoor(immediate: true);
		}
	}

	public override void ManagedUpdate()
	{
		if (!DiscoveringContents())
		{
			base.ManagedUpdate();
		}
		// The locked flag stops OpenDoor from running again on every frame while the combination
		// stays correct.
		if (locked && CorrectCodeEntered())
		{
			OpenDoor();
		}
		if (Singleton<GameFlowManager>.Instance != null && Singleton<GameFlowManager>.Instance.CurrentGameState == GameState.FirstPerson3D && StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted) && !StoryEventsData.EventCompleted(StoryEvent.SafeOpened))
		{
			doorAnim.Play("banging");
		}
	}

	protected override void OnZoomChanged(bool zoomedIn)
	{
		if (zoomedIn && !StoryEventsData.EventCompleted(StoryEvent.SafeOpened) && StoryEventsData.EventCompleted(StoryEvent.GooBottleFound) && GooBottleDialogueInteractable.Introduced)
		{
			StartCoroutine(GooHintSequence());
		}
	}

	private IEnumerator GooHintSequence()
	{
		base.enabled = false;
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GooSafeHint", TextDisplayer.MessageAdvanceMode.Input);
		base.enabled = true;
	}

	private bool DiscoveringContents()
	{
		return interiorObjects.Exists((MainInputInteractable x) => x != null && x is DiscoverableObjectInteractable && (x as DiscoverableObjectInteractable).Discovering);
	}

	private void OpenDoor(bool immediate = false)
	{
		locked = false;
		StoryEventsData.SetEventCompleted(StoryEvent.SafeOpened);
		// A normalized time of 1 jumps straight to the open pose when the door is restored from
		// the save.
		doorAnim.Play("open", 0, immediate ? 1f : 0f);
		if (!immediate)
		{
			AudioController.Instance.PlaySound3D("safe_door_correct_combo", MixerGroup.ExplorationSFX, base.transform.position);
			CustomCoroutine.WaitThenExecute(1f, delegate
			{
				AudioController.Instance.PlaySound3D("safe_door_open", MixerGroup.ExplorationSFX, base.transform.position);
			});
		}
		foreach (MainInputInteractable interiorObject in interiorObjects)
		{
			if (interiorObject != null)
			{
				interiorObject.gameObject.SetActive(value: true);
				interiorObject.SetEnabled(enabled: false);
			}
		}
		// The contents become clickable only two seconds after the door starts to open.
		CustomCoroutine.WaitThenExecute(2f, delegate
		{
			interiorObjects.ForEach(delegate(MainInputInteractable x)
			{
				if (x != null)
				{
					x.SetEnabled(enabled: true);
				}
			});
		});
		foreach (SpinningLockInteractable spinningLock in locks)
		{
			spinningLock.Disabled = true;
		}
	}

	private bool CorrectCodeEntered()
	{
		// Looks up correctLockPositions by each lock's index, so that list needs at least as many
		// entries as there are locks.
		for (int i = 0; i < locks.Count; i++)
		{
			if (locks[i].Position != correctLockPositions[i])
			{
				return false;
			}
		}
		return true;
	}
}
