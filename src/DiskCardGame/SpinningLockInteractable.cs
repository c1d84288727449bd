/*
 * A combination dial that advances one step per click and wraps back to zero after numPositions -
 * 1. It tweens its spinner, and an optional sub-spinner, to 360/numPositions degrees per step.
 * SafeInteractable reads Position and sets Disabled to freeze the dial.
 */
using Pixelplacement;
using UnityEngine;
using DiskCardGame;

namespace DiskCardGame;

public class SpinningLockInteractable : MainInputInteractable
{
	[SerializeField]
	private int currentPosition;

	[SerializeField]
	private int numPositions;

	[SerializeField]
	private Transform spinner;

	[SerializeField]
	private Transform subSpinner;

	public override CursorType CursorType
	{
		get
		{
			if (!Disabled)
			{
				return CursorType.Rotate;
			}
			return CursorType.Default;
		}
	}

	public int Position => currentPosition;

	public bool Disabled { get; set; }

	protected override void OnCursorSelectStart()
	{
		if (!Disabled)
		{
			SpinToNextPosition();
		}
	}

	private void SpinToNextPosition()
	{
		// Snaps to the current angle first, so a click during a running tween starts from a
		// settled pose.
		spinner.localEulerAngles = GetEulersForPosition(currentPosition);
		currentPosition++;
		if (currentPosition > numPositions - 1)
		{
			currentPosition = 0;
		}
		Vector3 eulersForPosition = GetEulersForPosition(currentPosition);
		Tween.LocalRotation(spinner, eulersForPosition, 0.15f, 0f, Tween.EaseInOut);
		if (subSpinner != null)
		{
			Tween.LocalRotation(subSpinner, eulersForPosition, 0.25f, 0f, Tween.EaseInOut);
		}
		AudioController.Instance.PlaySound3D("dial_heavy", MixerGroup.ExplorationSFX, base.transform.position, 0.5f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), new AudioParams.Repetition(0.02f));
	}

	private Vector3 GetEulersForPosition(int position)
	{
		// For example, with 8 positions, position 3 sits at 360 / 8 × 3 = 135 degrees around Z.
		return new Vector3(0f, 0f, 360f / (float)numPositions * (float)position);
	}
}
