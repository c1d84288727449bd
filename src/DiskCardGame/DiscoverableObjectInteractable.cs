/*
 * Handles a one-time discoverable item. Selecting it disables the interactable, marks its story
 * event complete and runs the UnlockObject hook. A coroutine then flies the item in front of the
 * camera, shows dialogue or text, and sends it away to be destroyed. Look, movement and cursor
 * interaction are locked during the sequence, and movement is restored to its prior state
 * afterwards.
 */
using System.Collections;
using Pixelplacement;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame;

public class DiscoverableObjectInteractable : MainInputInteractable
{
	[SerializeField]
	private StoryEvent storyEvent;

	[SerializeField]
	private string onDiscoverDialogueId;

	/// <summary>
	/// This free text is used only when no dialogue id is set.
	/// </summary>
	[ShowIf("@string.IsNullOrEmpty(onDiscoverDialogueId)", true)]
	[SerializeField]
	[TextArea]
	private string onDiscoverText;

	[SerializeField]
	private Vector3 closeUpEulers;

	[SerializeField]
	private float closeUpVerticalOffset;

	[SerializeField]
	private Animator onDiscoverAnimator;

	[SerializeField]
	private string pickupSoundId;

	[SerializeField]
	private float closeUpDistance = 4f;

	[SerializeField]
	private Vector3 exitDirection = Vector3.up;

	[SerializeField]
	private float pickupSoundVolume = 1f;

	protected const float TRANSITION_DURATION = 0.2f;

	public bool Discovering { get; private set; }

	public override CursorType CursorType => CursorType.Pickup;

	public void Discover()
	{
		SetEnabled(enabled: false);
		StoryEventsData.SetEventCompleted(storyEvent);
		UnlockObject();
		StartCoroutine(DiscoverySequence());
	}

	protected override void OnCursorSelectStart()
	{
		Discover();
	}

	protected virtual void UnlockObject()
	{
	}

	protected virtual IEnumerator PreDialogueSequence()
	{
		yield break;
	}

	private IEnumerator DiscoverySequence()
	{
		Discovering = true;
		Singleton<FirstPersonController>.Instance.LookLocked = true;
		// The old movement lock is saved so that a caller that had already locked movement keeps
		// it locked afterwards.
		bool oldMoveLockedState = Singleton<FirstPersonController>.Instance.MoveLocked;
		Singleton<FirstPersonController>.Instance.MoveLocked = true;
		Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
		FirstPersonItemHolder.SetObjectFirstPersonLit(base.gameObject, firstPersonLit: true);
		if (onDiscoverAnimator != null)
		{
			onDiscoverAnimator.Play("discover", 0, 0f);
		}
		Transform cameraParent = Singleton<ViewManager>.Instance.CameraParent;
		// Parenting the item to the camera parent keeps it attached to the view during the
		// close-up.
		base.transform.SetParent(cameraParent);
		// The target is closeUpDistance units ahead of the camera plus closeUpVerticalOffset
		// upward; with the defaults that is 4 units forward and 0 up.
		Vector3 desiredPosition = cameraParent.position + cameraParent.forward * closeUpDistance + Vector3.up * closeUpVerticalOffset;
		if (!string.IsNullOrEmpty(pickupSoundId))
		{
			AudioController.Instance.PlaySound3D(pickupSoundId, MixerGroup.ExplorationSFX, base.transform.position, pickupSoundVolume);
		}
		Tween.Position(base.transform, desiredPosition, 0.2f, 0f, Tween.EaseInOut);
		Tween.LocalRotation(base.transform, closeUpEulers, 0.2f, 0f, Tween.EaseInOut);
		// Starts after the 0.2 second move and ping-pongs, so the item keeps swaying while the
		// text is read.
		Tween.Rotate(base.transform, new Vector3(1f, 5f, 3f), Space.World, 3f, 0.2f, Tween.EaseInOut, Tween.LoopType.PingPong);
		yield return PreDialogueSequence();
		if (!string.IsNullOrEmpty(onDiscoverDialogueId))
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(onDiscoverDialogueId, TextDisplayer.MessageAdvanceMode.Input);
		}
		else
		{
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(onDiscoverText);
		}
		// Moves the item 5 units along exitDirection in local space over 0.15 seconds and destroys
		// it at the end. Controls unlock right away, without waiting for this tween.
		Tween.LocalPosition(base.transform, base.transform.localPosition + exitDirection * 5f, 0.15f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
		{
			Object.Destroy(base.gameObject);
		});
		Singleton<FirstPersonController>.Instance.LookLocked = false;
		Singleton<FirstPersonController>.Instance.MoveLocked = oldMoveLockedState;
		Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
		Discovering = false;
	}
}
