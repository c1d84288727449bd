/*
 * Each captcha phase shows one 3D object from the question list. The player turns it in 20-degree
 * steps with four arrows and answers by clicking one of three icon buttons. OnInitialize expects
 * the interactables in a fixed order: the X+, X-, Y+ and Y- arrows at 0 to 3, then the icon
 * buttons at 4 to 6. It wires hover colouring and press handlers to each of them. Pressing an icon
 * stores its index and calls OnConfirmPressed, after which SolutionIsCorrect checks that index
 * against the current question.
 */
using System;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class Object3DCaptchaPuzzle : CaptchaPuzzle
{
	/// <summary>
	/// One phase: the object to show and its start rotation, plus icon textures in step with
	/// iconRenderers. correctIconIndex names the icon button, 0 to 2, that answers it.
	/// </summary>
	[Serializable]
	private class ObjectQuestion
	{
		public GameObject object3D;

		public Texture[] icons;

		public int correctIconIndex;

		public Vector3 objectStartRotation;
	}

	[SerializeField]
	private SpriteRenderer rotateXPlusArrow;

	[SerializeField]
	private SpriteRenderer rotateXMinusArrow;

	[SerializeField]
	private SpriteRenderer rotateYPlusArrow;

	[SerializeField]
	private SpriteRenderer rotateYMinusArrow;

	[SerializeField]
	private SpriteRenderer[] iconFrames;

	[SerializeField]
	private Renderer[] iconRenderers;

	[SerializeField]
	private List<ObjectQuestion> questions;

	/// <summary>
	/// This is the button index, 0 to 2, of the last icon pressed, and SolutionIsCorrect compares
	/// it with the current question.
	/// </summary>
	private int selectedIconIndex;

	/// <summary>
	/// This is set while a rotation tween runs. Arrow presses are ignored until it clears, so turns
	/// never overlap.
	/// </summary>
	private bool rotating;

	protected override int NumPhases => questions.Count;

	private void Awake()
	{
		// Shows the current phase's object and icons as soon as the component wakes, before any
		// input arrives.
		UpdatePuzzleProgress();
	}

	protected override void OnInitialize(List<GenericMainInputInteractable> interactables)
	{
		GenericMainInputInteractable rotateXPlusArrowInteractable = interactables[0];
		GenericMainInputInteractable rotateXMinusArrowInteractable = interactables[1];
		GenericMainInputInteractable rotateYPlusArrowInteractable = interactables[2];
		GenericMainInputInteractable rotateYMinusArrowInteractable = interactables[3];
		GenericMainInputInteractable iconButtonInteractable0 = interactables[4];
		GenericMainInputInteractable iconButtonInteractable1 = interactables[5];
		GenericMainInputInteractable iconButtonInteractable2 = interactables[6];
		rotateXPlusArrowInteractable.CursorEntered += delegate
		{
			OnArrowCursorEnter(rotateXPlusArrow);
		};
		rotateXPlusArrowInteractable.CursorExited += delegate
		{
			OnArrowCursorExit(rotateXPlusArrow);
		};
		rotateXPlusArrowInteractable.CursorSelectStarted += delegate
		{
			OnArrowPressed(rotateXPlusArrow, Vector3.right);
		};
		rotateXMinusArrowInteractable.CursorEntered += delegate
		{
			OnArrowCursorEnter(rotateXMinusArrow);
		};
		rotateXMinusArrowInteractable.CursorExited += delegate
		{
			OnArrowCursorExit(rotateXMinusArrow);
		};
		rotateXMinusArrowInteractable.CursorSelectStarted += delegate
		{
			OnArrowPressed(rotateXMinusArrow, Vector3.left);
		};
		rotateYPlusArrowInteractable.CursorEntered += delegate
		{
			OnArrowCursorEnter(rotateYPlusArrow);
		};
		rotateYPlusArrowInteractable.CursorExited += delegate
		{
			OnArrowCursorExit(rotateYPlusArrow);
		};
		rotateYPlusArrowInteractable.CursorSelectStarted += delegate
		{
			OnArrowPressed(rotateYPlusArrow, Vector3.up);
		};
		rotateYMinusArrowInteractable.CursorEntered += delegate
		{
			OnArrowCursorEnter(rotateYMinusArrow);
		};
		rotateYMinusArrowInteractable.CursorExited += delegate
		{
			OnArrowCursorExit(rotateYMinusArrow);
		};
		rotateYMinusArrowInteractable.CursorSelectStarted += delegate
		{
			OnArrowPressed(rotateYMinusArrow, Vector3.down);
		};
		for (int iconIndex = 4; iconIndex < 7; iconIndex++)
		{
			// The index is copied into a local that belongs to each loop pass. Without the copy,
			// every closure would share the loop variable and see its final value, 7. So
			// interactables[4] maps to icon 0, [5] to 1 and [6] to 2.
			int buttonIndex = iconIndex - 4;
			GenericMainInputInteractable iconButtonInteractable = interactables[iconIndex];
			iconButtonInteractable.CursorEntered += delegate
			{
				SetButtonColor(iconRenderers[buttonIndex], iconFrames[buttonIndex], highlightedColor);
			};
			iconButtonInteractable.CursorExited += delegate
			{
				SetButtonColor(iconRenderers[buttonIndex], iconFrames[buttonIndex], defaultColor);
			};
			iconButtonInteractable.CursorSelectStarted += delegate
			{
				OnIconButtonPressed(buttonIndex);
			};
		}
	}

	protected override bool SolutionIsCorrect()
	{
		return selectedIconIndex == questions[puzzleProgress].correctIconIndex;
	}

	protected override void UpdatePuzzleProgress()
	{
		// Every question's object is hidden first, so only the current one is left active.
		questions.ForEach(delegate(ObjectQuestion x)
		{
			x.object3D.SetActive(value: false);
		});
		questions[puzzleProgress].object3D.SetActive(value: true);
		// The rotation is reset each time a phase is shown, so a question always starts from its
		// configured angle.
		questions[puzzleProgress].object3D.transform.localEulerAngles = questions[puzzleProgress].objectStartRotation;
		// Each question's icons array needs at least iconRenderers.Length entries, or this
		// indexing throws.
		for (int i = 0; i < iconRenderers.Length; i++)
		{
			iconRenderers[i].material.mainTexture = questions[puzzleProgress].icons[i];
		}
	}

	private void OnArrowCursorEnter(SpriteRenderer arrow)
	{
		arrow.color = highlightedColor;
	}

	private void OnArrowCursorExit(SpriteRenderer arrow)
	{
		arrow.color = defaultColor;
	}

	private void OnArrowPressed(SpriteRenderer arrow, Vector3 rotateDirection)
	{
		if (!rotating)
		{
			PlayInteractSound();
			RotateObject(rotateDirection);
			Tween.Stop(arrow.GetInstanceID());
			// The arrow squashes to 80% of the scale read now over 0.05 s. A second tween, delayed
			// 0.05 s, returns it to that scale.
			Tween.LocalScale(arrow.transform, arrow.transform.localScale * 0.8f, 0.05f, 0f, Tween.EaseOut);
			Tween.LocalScale(arrow.transform, arrow.transform.localScale, 0.05f, 0.05f, Tween.EaseIn);
		}
	}

	private void SetButtonColor(Renderer icon, SpriteRenderer frame, Color c)
	{
		frame.color = c;
		icon.material.color = c;
	}

	private void OnIconButtonPressed(int iconIndex)
	{
		selectedIconIndex = iconIndex;
		OnConfirmPressed();
	}

	private void RotateObject(Vector3 direction)
	{
		rotating = true;
		// The object turns 20 degrees about its own axis over 0.11 s; for example, Vector3.up adds
		// +20 about local Y. The completion callback clears the rotating flag.
		Tween.Rotate(questions[puzzleProgress].object3D.transform, direction * 20f, Space.Self, 0.11f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
		{
			rotating = false;
		});
	}
}
