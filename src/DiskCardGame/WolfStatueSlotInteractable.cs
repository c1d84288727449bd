/*
 * Slot where the held wolf statue is placed to unlock a dagger. Placing it marks WolfStatuePlaced
 * complete, destroys the held item and plays the pulley unlock, after which the dagger becomes
 * grabbable. On scene start, an already completed event replays the unlock instantly and without
 * sound.
 */
using UnityEngine;

namespace DiskCardGame;

public class WolfStatueSlotInteractable : MainInputInteractable
{
	[SerializeField]
	private Animator pulleysAnim;

	[SerializeField]
	private HoldableInteractable wolfStatue;

	[SerializeField]
	private DiscoverableDaggerInteractable dagger;

	public override CursorType CursorType
	{
		get
		{
			if (!HoldingWolfStatue())
			{
				return CursorType.Default;
			}
			return CursorType.Place;
		}
	}

	private void Start()
	{
		if (StoryEventsData.EventCompleted(StoryEvent.WolfStatuePlaced))
		{
			UnlockDagger(immediate: true);
		}
	}

	protected override void OnCursorSelectStart()
	{
		if (HoldingWolfStatue())
		{
			StoryEventsData.SetEventCompleted(StoryEvent.WolfStatuePlaced);
			Singleton<FirstPersonController>.Instance.ItemHolder.DestroyHoldable();
			UnlockDagger();
		}
	}

	private void UnlockDagger(bool immediate = false)
	{
		if (!immediate)
		{
			AudioController.Instance.PlaySound3D("stone_object_short#4", MixerGroup.ExplorationSFX, base.transform.position);
		}
		// Immediate mode starts the animation at normalized time 1, its end, and makes the dagger
		// grabbable with no delay; otherwise the dagger becomes grabbable 2.5 seconds later.
		pulleysAnim.Play("unlock", 0, immediate ? 1f : 0f);
		CustomCoroutine.WaitThenExecute(immediate ? 0f : 2.5f, delegate
		{
			dagger.Grabbable = true;
		});
	}

	private bool HoldingWolfStatue()
	{
		if (wolfStatue != null)
		{
			return Singleton<FirstPersonController>.Instance.ItemHolder.Holdable == wolfStatue;
		}
		return false;
	}
}
