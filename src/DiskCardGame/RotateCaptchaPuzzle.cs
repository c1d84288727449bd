/*
 * Each phase shows one icon texture at a start rotation taken from startIndices. The arrows turn
 * it in 45-degree steps. OnInitialize takes the left and right arrows from interactables 1 and 2.
 * The confirm button is hidden whenever a phase starts and reappears after any arrow press.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class RotateCaptchaPuzzle : CaptchaPuzzle
{
	[SerializeField]
	private SpriteRenderer leftArrow;

	[SerializeField]
	private SpriteRenderer rightArrow;

	[SerializeField]
	private Transform iconParent;

	[SerializeField]
	private Renderer iconRenderer;

	[Header("Puzzle Params")]
	[SerializeField]
	private int[] startIndices;

	[SerializeField]
	private Texture[] puzzleIcons;

	private int rotationIndex;

	private Vector3 baseIconPos;

	private Vector3 baseArrowScale;

	private const int SOLUTION_INDEX = 6;

	/// <summary>
	/// The phase count comes from puzzleIcons, so startIndices needs at least that many entries.
	/// </summary>
	protected override int NumPhases => puzzleIcons.Length;

	private void Awake()
	{
		// The base scale and position are cached before any tween runs, so the press animations
		// always return to them.
		baseArrowScale = leftArrow.transform.localScale;
		baseIconPos = iconParent.localPosition;
		UpdatePuzzleProgress();
	}

	protected override void OnInitialize(List<GenericMainInputInteractable> interactables)
	{
		GenericMainInputInteractable leftArrowInteractable = interactables[1];
		GenericMainInputInteractable rightArrowInteractable = interactables[2];
		leftArrowInteractable.CursorEntered += delegate
		{
			OnArrowCursorEnter(leftArrow);
		};
		leftArrowInteractable.CursorExited += delegate
		{
			OnArrowCursorExit(leftArrow);
		};
		leftArrowInteractable.CursorSelectStarted += delegate
		{
			OnArrowPressed(leftArrow);
		};
		rightArrowInteractable.CursorEntered += delegate
		{
			OnArrowCursorEnter(rightArrow);
		};
		rightArrowInteractable.CursorExited += delegate
		{
			OnArrowCursorExit(rightArrow);
		};
		rightArrowInteractable.CursorSelectStarted += delegate
		{
			OnArrowPressed(rightArrow);
		};
		SetConfirmButtonActive(active: false);
	}

	protected override bool SolutionIsCorrect()
	{
		// rotationIndex is unbounded and can go negative. C# % keeps the sign, but a zero result
		// still means a match. For example, 14 gives 8 % 8 = 0 and -2 gives -8 % 8 = 0. Both are
		// 270 degrees, the same as index 6.
		return (rotationIndex - 6) % 8 == 0;
	}

	protected override void UpdatePuzzleProgress()
	{
		SetConfirmButtonActive(active: false);
		iconRenderer.material.mainTexture = puzzleIcons[puzzleProgress];
		rotationIndex = startIndices[puzzleProgress];
		SetRotation(immediate: true);
	}

	private void OnArrowCursorEnter(SpriteRenderer arrow)
	{
		arrow.color = highlightedColor;
	}

	private void OnArrowCursorExit(SpriteRenderer arrow)
	{
		arrow.color = defaultColor;
	}

	private void OnArrowPressed(SpriteRenderer arrow)
	{
		PlayInteractSound();
		SetConfirmButtonActive(active: true);
		RotateIcon(arrow == leftArrow);
		Tween.Stop(arrow.GetInstanceID());
		Tween.LocalScale(arrow.transform, baseArrowScale * 0.8f, 0.05f, 0f, Tween.EaseOut);
		Tween.LocalScale(arrow.transform, baseArrowScale, 0.05f, 0.05f, Tween.EaseIn);
	}

	private void RotateIcon(bool left)
	{
		Tween.Stop(iconParent.GetInstanceID());
		Tween.LocalPosition(iconParent, baseIconPos + Vector3.up * 0.2f, 0.05f, 0f, Tween.EaseOut);
		Tween.LocalPosition(iconParent, baseIconPos, 0.05f, 0.05f, Tween.EaseIn);
		// Left subtracts one step and right adds one; the index is never wrapped.
		rotationIndex += (left ? (-1) : 1);
		SetRotation(immediate: false);
	}

	private void SetRotation(bool immediate)
	{
		// The angle is the index times 45 degrees about Z, so index 3 gives 135 degrees. Phase
		// setup snaps to it immediately; presses tween there over 0.1 s.
		Quaternion q = Quaternion.Euler(0f, 0f, (float)rotationIndex * 45f);
		if (immediate)
		{
			iconParent.transform.localRotation = q;
		}
		else
		{
			Tween.LocalRotation(iconParent, q, 0.1f, 0f, Tween.EaseInOut);
		}
	}
}
