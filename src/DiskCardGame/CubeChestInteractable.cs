/*
 * Opens the chest once per save. Selecting it while its prerequisites are met marks a story event
 * complete and plays the open animation. At start, a completed event snaps the chest open without
 * sound.
 */
using UnityEngine;

namespace DiskCardGame;

public class CubeChestInteractable : CabinInteractable
{
	[Header("Cube Chest")]
	[SerializeField]
	private StoryEvent openedStoryEvent;

	[SerializeField]
	private Animator anim;

	[SerializeField]
	private Renderer lidRenderer;

	private bool Opened => StoryEventsData.EventCompleted(openedStoryEvent);

	private void Start()
	{
		if (Opened)
		{
			SetOpen(immediate: true);
		}
	}

	private void SetOpen(bool immediate = false)
	{
		// A normalized time of 1 jumps to the end of the open clip, so a chest already opened
		// shows its lid open with no visible motion.
		anim.Play("open", 0, immediate ? 1 : 0);
		if (!immediate)
		{
			AudioController.Instance.PlaySound3D("factory_chest_open", MixerGroup.ExplorationSFX, base.transform.position);
		}
		SetEnabled(enabled: false);
		lidRenderer.materials[1].DisableKeyword("_EMISSION");
	}

	protected override void OnCursorSelectStart()
	{
		if (PrerequisitesMet && !Opened)
		{
			StoryEventsData.SetEventCompleted(openedStoryEvent);
			SetOpen();
		}
	}
}
