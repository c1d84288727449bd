/*
 * Moves an on-screen cursor with the mouse and, on each ManagedUpdate, raycasts from it to find
 * what it hovers, separately for main-click and alt-click interactables. UpdateCurrentInteractable
 * sends enter and exit events when the hovered object changes. The input updates then send stay
 * and press/release events and choose the cursor sprite type, and UpdateDragInput notices when a
 * pressed object loses the cursor. InteractionDisabled blocks all of this except for the listed
 * exceptions, and ForceCursorType pins the main sprite type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class InteractionCursor : Singleton<InteractionCursor>
{
	private MainInputInteractable currentMainInputInteractable;

	/// <summary>
	/// The object on which Select was last pressed, kept until release or drag-off.
	/// </summary>
	private InteractableBase cursorDownInteractable;

	private AlternateInputInteractable currentAltInputInteractable;

	private bool interactionDisabled;

	private List<InteractableBase> disabledInteractionExceptions = new List<InteractableBase>();

	[SerializeField]
	protected Camera rayCamera;

	[Header("Alt Input")]
	[SerializeField]
	private GameObject altInputParent;

	[SerializeField]
	private SpriteRenderer altInputCursor;

	[SerializeField]
	private CursorTrailEffect altInputTrailEffect;

	[SerializeField]
	private SpriteRenderer altInputHint;

	[SerializeField]
	private CursorTrailEffect altInputHintTrailEffect;

	[Header("Cursor Sprite")]
	[SerializeField]
	private SpriteRenderer mainCursor;

	[SerializeField]
	private CursorTrailEffect trailEffect;

	[SerializeField]
	private List<Sprite> cursorTextures;

	[SerializeField]
	private List<Sprite> cursorDownTextures;

	private bool forceCursorType;

	private CursorType mainCursorType;

	private CursorType altCursorType;

	/// <summary>
	/// Main-input raycasts skip both layers, while alt-input raycasts skip only NonInteractable, so
	/// objects on the alt layer are reached by alt input alone.
	/// </summary>
	protected List<string> excludedLayers = new List<string> { "AlternateInteractable", "NonInteractable" };

	public MainInputInteractable CurrentInteractable => currentMainInputInteractable;

	public CursorType DefaultCursorType { private get; set; }

	public bool Hidden => !base.gameObject.activeSelf;

	public bool OSCursorShown { get; set; }

	public AlternateInputInteractable CurrentAltInteractable => currentAltInputInteractable;

	public bool InteractionDisabled
	{
		get
		{
			return interactionDisabled;
		}
		set
		{
			// Turning interaction off first exits whatever is hovered, so nothing stays
			// highlighted while input is blocked, and it resets the cursor sprite type.
			if (value)
			{
				if (currentMainInputInteractable != null)
				{
					currentMainInputInteractable.CursorExit();
					currentMainInputInteractable = null;
				}
				if (currentAltInputInteractable != null)
				{
					currentAltInputInteractable.CursorExit();
					currentAltInputInteractable = null;
				}
				SetMainCursorType(DefaultCursorType);
			}
			interactionDisabled = value;
		}
	}

	public List<InteractableBase> DisabledInteractionExceptions => disabledInteractionExceptions;

	public Vector2 NormalizedPosition
	{
		get
		{
			// Scales the local position by 8.5 on x and 5 on y and clamps each to [-1, 1]; for
			// example, local (4.25, -10) gives (0.5, -1).
			float normalizedX = Mathf.Clamp(base.transform.localPosition.x / 8.5f, -1f, 1f);
			return new Vector2(normalizedX, Mathf.Clamp(base.transform.localPosition.y / 5f, -1f, 1f));
		}
	}

	public bool CursorTypeIsForced => forceCursorType;

	public CursorType MainCursorType => mainCursorType;

	private void Start()
	{
		SetMainCursorType(CursorType.Default);
	}

	public void SetEnabled(bool enabled)
	{
		base.enabled = enabled;
	}

	public void SetHidden(bool hidden)
	{
		if (hidden)
		{
			base.gameObject.SetActive(value: false);
			ClearTrail();
			Cursor.visible = false;
		}
		else
		{
			base.gameObject.SetActive(value: true);
			// Running both updates at once places the cursor and refreshes the hover state without
			// waiting a frame.
			ManagedFixedUpdate();
			ManagedUpdate();
		}
	}

	public void ClearTrail()
	{
		trailEffect.CleanupTrail();
	}

	public void DisableTrailEffect()
	{
		trailEffect.enabled = false;
		ClearTrail();
	}

	public override void ManagedUpdate()
	{
		if (!Singleton<GamepadInputHandler>.Instance.GamepadMode)
		{
			UpdatePosition();
		}
		ShowGamepadMode(Singleton<GamepadInputHandler>.Instance.GamepadMode);
		SetCursorDown(InputButtons.GetButton(Button.Select), mainCursor, mainCursorType);
		altInputParent.SetActive(currentAltInputInteractable != null && !InteractionDisabledWith(currentAltInputInteractable));
		// Until alt input has been used once, the hint sprite replaces the alt cursor.
		SetAltInputHintActive(!ProgressionData.LearnedMechanic(MechanicsConcept.AltInput));
		SetCursorDown(InputButtons.GetButton(Button.AltSelect), altInputCursor, altCursorType);
		// Main input runs before drag input, so the drag check compares against this frame's
		// hovered object.
		UpdateMainInput();
		UpdateAltInput();
		UpdateDragInput();
	}

	public void ForceCursorType(CursorType type)
	{
		// The flag is cleared first because SetMainCursorType ignores changes while it is set.
		ClearForcedCursorType();
		SetMainCursorType(type);
		forceCursorType = true;
	}

	public void ClearForcedCursorType()
	{
		forceCursorType = false;
	}

	public void UpdatePosition()
	{
		Vector2 mousePosition = Input.mousePosition;
		Cursor.visible = OSCursorShown;
		if (ScriptDefines.DEBUG_KEYS_ENABLED && Input.GetKey(KeyCode.BackQuote))
		{
			Cursor.visible = true;
		}
		// The cursor sits on rayCamera's near clip plane at the mouse's world point, and
		// RaycastForInteractable maps it back to screen space for Camera.main.
		Vector2 cursorWorldPosition = rayCamera.ScreenToWorldPoint(Input.mousePosition);
		base.transform.position = new Vector3(cursorWorldPosition.x, cursorWorldPosition.y, rayCamera.nearClipPlane);
	}

	public void MatchWorldPosition(Vector3 worldPosition)
	{
		// This goes through screen space because the target point is seen by Camera.main, while
		// the cursor lives in rayCamera's space.
		Vector2 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
		Vector2 cursorWorldPosition = rayCamera.ScreenToWorldPoint(screenPosition);
		base.transform.position = new Vector3(cursorWorldPosition.x, cursorWorldPosition.y, rayCamera.nearClipPlane);
	}

	public MainInputInteractable CastForInteractableAtWorldPosition(Vector3 worldPosition)
	{
		Vector2 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
		Vector2 cursorWorldPosition = rayCamera.ScreenToWorldPoint(screenPosition);
		return RaycastForInteractable<MainInputInteractable>(~LayerMask.GetMask(excludedLayers.ToArray()), cursorWorldPosition);
	}

	private void ShowGamepadMode(bool gamepadMode)
	{
		if ((bool)mainCursor)
		{
			mainCursor.enabled = !gamepadMode;
			trailEffect.enabled = !gamepadMode;
		}
		if ((bool)altInputCursor)
		{
			altInputCursor.enabled = !gamepadMode;
			altInputTrailEffect.enabled = !gamepadMode;
			altInputHint.enabled = !gamepadMode;
			altInputHintTrailEffect.enabled = !gamepadMode;
		}
	}

	private void UpdateMainInput()
	{
		currentMainInputInteractable = UpdateCurrentInteractable<MainInputInteractable>(currentMainInputInteractable, excludedLayers.ToArray()) as MainInputInteractable;
		// When interaction is disabled and the hovered object isn't an exception, no stay,
		// cursor-type or press events are sent this frame.
		if (!InteractionDisabledWith(currentMainInputInteractable))
		{
			if (currentMainInputInteractable != null)
			{
				currentMainInputInteractable.CursorStay();
				SetMainCursorType(currentMainInputInteractable.CursorType);
			}
			else
			{
				SetMainCursorType(DefaultCursorType);
			}
			if (currentMainInputInteractable != null)
			{
				// A press records its target for drag tracking; a release goes to whatever is
				// hovered now, which may differ from where the press began.
				if (InputButtons.GetButtonDown(Button.Select))
				{
					currentMainInputInteractable.CursorSelectStart();
					cursorDownInteractable = currentMainInputInteractable;
				}
				else if (InputButtons.GetButtonUp(Button.Select))
				{
					currentMainInputInteractable.CursorSelectEnd();
				}
			}
		}
	}

	private void UpdateAltInput()
	{
		currentAltInputInteractable = UpdateCurrentInteractable<AlternateInputInteractable>(currentAltInputInteractable, new string[1] { "NonInteractable" }) as AlternateInputInteractable;
		if (InteractionDisabledWith(currentAltInputInteractable))
		{
			return;
		}
		if (currentAltInputInteractable != null)
		{
			currentAltInputInteractable.CursorStay();
			altCursorType = currentAltInputInteractable.CursorType;
		}
		else
		{
			altCursorType = DefaultCursorType;
		}
		if (currentAltInputInteractable != null)
		{
			if (InputButtons.GetButtonDown(Button.AltSelect))
			{
				currentAltInputInteractable.AlternateSelectStart();
				// Either a press or a release marks alt input as learned, which turns off the hint
				// sprite.
				ProgressionData.SetMechanicLearned(MechanicsConcept.AltInput);
			}
			else if (InputButtons.GetButtonUp(Button.AltSelect))
			{
				currentAltInputInteractable.AlternateSelectEnd();
				ProgressionData.SetMechanicLearned(MechanicsConcept.AltInput);
			}
		}
	}

	private void UpdateDragInput()
	{
		// If the cursor leaves the pressed object before Select is released, that object gets
		// CursorDragOff once and is then forgotten.
		if (cursorDownInteractable != null && !InteractionDisabledWith(cursorDownInteractable) && currentMainInputInteractable != cursorDownInteractable)
		{
			cursorDownInteractable.CursorDragOff();
			cursorDownInteractable = null;
		}
		if (InputButtons.GetButtonUp(Button.Select))
		{
			cursorDownInteractable = null;
		}
	}

	private InteractableBase UpdateCurrentInteractable<T>(InteractableBase current, string[] excludeLayers) where T : InteractableBase
	{
		T hovered = RaycastForInteractable<T>(~LayerMask.GetMask(excludeLayers), base.transform.position);
		// Events fire only when the hovered object changes. A blocked new object gets no enter and
		// yields null, so on the next frame it counts as a change again.
		if (hovered != current)
		{
			if (current != null && current.Enabled)
			{
				current.CursorExit();
			}
			if (!(hovered != null) || InteractionDisabledWith(hovered))
			{
				return null;
			}
			hovered.CursorEnter();
		}
		return hovered;
	}

	protected virtual T RaycastForInteractable<T>(int layerMask, Vector3 cursorPosition) where T : InteractableBase
	{
		T result = null;
		Vector2 screenPosition = rayCamera.WorldToScreenPoint(cursorPosition);
		// The ray comes from Camera.main through the cursor's screen point, up to 1000 units. It
		// returns the T on the hit transform, or null if nothing is hit.
		if (Physics.Raycast(Camera.main.ScreenPointToRay(screenPosition), out var hitInfo, 1000f, layerMask))
		{
			result = hitInfo.transform.GetComponent<T>();
		}
		return result;
	}

	private bool InteractionDisabledWith(InteractableBase interactable)
	{
		return InteractionDisabled && !DisabledInteractionExceptions.Contains(interactable);
	}

	private void SetMainCursorType(CursorType type)
	{
		if (!forceCursorType)
		{
			mainCursorType = type;
		}
	}

	private void SetCursorDown(bool down, SpriteRenderer cursor, CursorType type)
	{
		// CursorType's numeric value indexes the sprite lists, capped at the last entry; with 4
		// sprites, type 6 uses index 3.
		int spriteIndex = Mathf.Min(cursorTextures.Count - 1, (int)type);
		cursor.sprite = (down ? cursorDownTextures[spriteIndex] : cursorTextures[spriteIndex]);
	}

	private void SetAltInputHintActive(bool active)
	{
		altInputHint.gameObject.SetActive(active);
		altInputCursor.gameObject.SetActive(!active);
	}
}
