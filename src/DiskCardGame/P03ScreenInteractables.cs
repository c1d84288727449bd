/*
 * Singleton that wires cursor input onto P03's screen: the face collider and six arrow buttons,
 * kept as serialized references. The face methods enable the collider and attach a fresh
 * interactable component that forwards cursor events to the caller's callbacks, and
 * ClearFaceInteractables removes those components again. The arrow methods activate a pair or a
 * set of four buttons and subscribe press callbacks, which HideArrowButtons unsubscribes before
 * hiding the buttons.
 */
using System;
using GBC;
using UnityEngine;

namespace DiskCardGame
{
	public class P03ScreenInteractables : Singleton<P03ScreenInteractables>
	{
		[SerializeField]
		private Collider faceCollider;

		[SerializeField]
		private HighlightedInteractable leftArrowButton;

		[SerializeField]
		private HighlightedInteractable rightArrowButton;

		[SerializeField]
		private HighlightedInteractable leftUpperArrowButton;

		[SerializeField]
		private HighlightedInteractable rightUpperArrowButton;

		[SerializeField]
		private HighlightedInteractable leftLowerArrowButton;

		[SerializeField]
		private HighlightedInteractable rightLowerArrowButton;

		/// <summary>
		/// Each call adds a new component rather than reusing one, so two calls without
		/// ClearFaceInteractables leave two interactables on the collider.
		/// </summary>
		public MainInputInteractable AssignFaceMainInteractable(CursorType cursorType, Action<MainInputInteractable> enteredCallback, Action<MainInputInteractable> exitedCallback, Action<MainInputInteractable> selectStartedCallback, Action<MainInputInteractable> selectEndedCallback)
		{
			faceCollider.enabled = true;
			GenericMainInputInteractable faceInteractable = faceCollider.gameObject.AddComponent<GenericMainInputInteractable>();
			faceInteractable.SetCursorType(cursorType);
			faceInteractable.CursorEntered = enteredCallback;
			faceInteractable.CursorExited = exitedCallback;
			faceInteractable.CursorSelectStarted = selectStartedCallback;
			faceInteractable.CursorSelectEnded = selectEndedCallback;
			return faceInteractable;
		}

		/// <summary>
		/// Only alternate select start and end are hooked; like the main variant, it adds a new
		/// component on every call.
		/// </summary>
		public AlternateInputInteractable AssignFaceAltInteractable(CursorType cursorType, Action<AlternateInputInteractable> selectStartedCallback, Action<AlternateInputInteractable> selectEndedCallback)
		{
			faceCollider.enabled = true;
			GenericAltInputInteractable faceAltInteractable = faceCollider.gameObject.AddComponent<GenericAltInputInteractable>();
			faceAltInteractable.SetCursorType(cursorType);
			faceAltInteractable.AlternateSelectStarted = selectStartedCallback;
			faceAltInteractable.AlternateSelectEnded = selectEndedCallback;
			return faceAltInteractable;
		}

		public void ClearFaceInteractables()
		{
			// The collider is left enabled, and Unity destroys the components at the end of the
			// frame, so they still exist for the rest of this one.
			InteractableBase[] components = faceCollider.GetComponents<InteractableBase>();
			for (int i = 0; i < components.Length; i++)
			{
				UnityEngine.Object.Destroy(components[i]);
			}
		}

		/// <summary>
		/// += appends rather than replaces. Calling this twice without
		/// HideArrowButtons makes one press fire both callbacks.
		/// </summary>
		public void ShowArrowButtons(Action leftPressedCallback, Action rightPressedCallback)
		{
			leftArrowButton.gameObject.SetActive(true);
			rightArrowButton.gameObject.SetActive(true);
			// Each press runs the wrapped callback, so a null callback fails only when the button
			// is pressed, not here.
			leftArrowButton.CursorSelectStarted += delegate
			{
				leftPressedCallback();
			};
			rightArrowButton.CursorSelectStarted += delegate
			{
				rightPressedCallback();
			};
		}

		/// <summary>
		/// Four-button layout; it shares the appending behavior of the two-button overload and is
		/// undone by the same HideArrowButtons.
		/// </summary>
		public void ShowArrowButtons(Action leftUpperPressedCallback, Action rightUpperPressedCallback, Action leftLowerPressedCallback, Action rightLowerPressedCallback)
		{
			leftUpperArrowButton.gameObject.SetActive(true);
			rightUpperArrowButton.gameObject.SetActive(true);
			leftLowerArrowButton.gameObject.SetActive(true);
			rightLowerArrowButton.gameObject.SetActive(true);
			leftUpperArrowButton.CursorSelectStarted += delegate
			{
				leftUpperPressedCallback();
			};
			rightUpperArrowButton.CursorSelectStarted += delegate
			{
				rightUpperPressedCallback();
			};
			leftLowerArrowButton.CursorSelectStarted += delegate
			{
				leftLowerPressedCallback();
			};
			rightLowerArrowButton.CursorSelectStarted += delegate
			{
				rightLowerPressedCallback();
			};
		}

		public void HideArrowButtons()
		{
			// Clears all six buttons whichever overload was used, so one call resets both layouts
			// before they are hidden.
			leftArrowButton.ClearDelegates();
			rightArrowButton.ClearDelegates();
			leftUpperArrowButton.ClearDelegates();
			rightUpperArrowButton.ClearDelegates();
			leftLowerArrowButton.ClearDelegates();
			rightLowerArrowButton.ClearDelegates();
			leftArrowButton.gameObject.SetActive(false);
			rightArrowButton.gameObject.SetActive(false);
			leftUpperArrowButton.gameObject.SetActive(false);
			rightUpperArrowButton.gameObject.SetActive(false);
			leftLowerArrowButton.gameObject.SetActive(false);
			rightLowerArrowButton.gameObject.SetActive(false);
		}
	}
}
