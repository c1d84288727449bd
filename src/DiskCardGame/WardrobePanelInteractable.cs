/*
 * Controls the wardrobe's front panel, which opens when it is clicked while its prerequisites are
 * met and the key is held. Opening destroys the held key, records WardrobePanelOpened, plays the
 * open animation and enables the top drawers after five seconds. Once both drawer events are set
 * and no bottom drawer is enabled yet, zooming out of a top drawer plays the full-open animation
 * and enables the bottom drawers, but not when STEAM_DEMO is set. Start restores either state from
 * saved story events, with the animations jumped to their end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace DiskCardGame;

public class WardrobePanelInteractable : CabinInteractable
{
	[SerializeField]
	private List<WardrobeDrawerInteractable> topDrawers = new List<WardrobeDrawerInteractable>();

	[SerializeField]
	private List<WardrobeDrawerInteractable> bottomDrawers = new List<WardrobeDrawerInteractable>();

	[SerializeField]
	private Animator wardrobeAnim;

	[SerializeField]
	private HoldableInteractable key;

	public override CursorType CursorType
	{
		get
		{
			if (!PrerequisitesMet || !HasKey())
			{
				return CursorType.Default;
			}
			return CursorType.Place;
		}
	}

	private void Start()
	{
		SetDrawersEnabled(drawersEnabled: false, topDrawers);
		SetDrawersEnabled(drawersEnabled: false, bottomDrawers);
		// The fully open state is checked first, because it also opens the panel along with the
		// bottom drawers.
		if (StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer1Opened) && StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer2Opened) && !ScriptDefines.STEAM_DEMO)
		{
			SetOpen(alsoOpenBottomDrawers: true, immediate: true);
		}
		else if (StoryEventsData.EventCompleted(StoryEvent.WardrobePanelOpened))
		{
			SetOpen(alsoOpenBottomDrawers: false, immediate: true);
		}
		topDrawers.ForEach(delegate(WardrobeDrawerInteractable x)
		{
			x.DidZoomOut += new Action(OnTopDrawerZoomedOut);
		});
	}

	protected override void OnCursorSelectStart()
	{
		if (PrerequisitesMet && HasKey())
		{
			Singleton<FirstPersonController>.Instance.ItemHolder.DestroyHoldable();
			SetOpen(alsoOpenBottomDrawers: false);
		}
	}

	private void SetOpen(bool alsoOpenBottomDrawers, bool immediate = false)
	{
		StoryEventsData.SetEventCompleted(StoryEvent.WardrobePanelOpened);
		SetEnabled(enabled: false);
		wardrobeAnim.Play("open", 0, immediate ? 1f : 0f);
		// A restore enables the drawers at once, while a live open waits five seconds.
		CustomCoroutine.WaitThenExecute(immediate ? 0f : 5f, delegate
		{
			SetDrawersEnabled(drawersEnabled: true, topDrawers);
		});
		if (alsoOpenBottomDrawers)
		{
			OpenBottomDrawers(immediate);
		}
	}

	private void OpenBottomDrawers(bool immediate = false)
	{
		wardrobeAnim.Play("open_full", 0, immediate ? 1f : 0f);
		CustomCoroutine.WaitThenExecute(immediate ? 0f : 1f, delegate
		{
			SetDrawersEnabled(drawersEnabled: true, bottomDrawers);
		});
	}

	private void OnTopDrawerZoomedOut()
	{
		// Requiring that no bottom drawer is enabled yet keeps the sequence from replaying on
		// later zoom-outs.
		if (!ScriptDefines.STEAM_DEMO && StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer1Opened) && StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer2Opened) && !bottomDrawers.Exists((WardrobeDrawerInteractable x) => x.Enabled))
		{
			StartCoroutine(OpenFullySequence());
		}
	}

	private IEnumerator OpenFullySequence()
	{
		Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
		OpenBottomDrawers();
		yield return new WaitForSeconds(1.5f);
		Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
	}

	private void SetDrawersEnabled(bool drawersEnabled, List<WardrobeDrawerInteractable> drawers)
	{
		foreach (WardrobeDrawerInteractable drawer in drawers)
		{
			drawer.SetEnabled(drawersEnabled);
		}
	}

	private bool HasKey()
	{
		// Compares against the serialized key object, so any other held item leaves the panel
		// closed.
		return Singleton<FirstPersonController>.Instance.ItemHolder.Holdable != null && Singleton<FirstPersonController>.Instance.ItemHolder.Holdable == key;
	}
}
