/*
 * A combat bell drawn with sprites. It picks its sprite from the highlight state and from whether
 * it can be pressed. A press plays a ring, holds the pressed sprite for 0.2 seconds through a
 * coroutine, and then returns to the non-interactable look. While that hold lasts, the pressing
 * flag makes ShowState skip its sprite changes, so hover and state updates cannot overwrite the
 * pressed sprite. Pressing is refused while the hammer button is active.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelCombatBell : CombatBell
{
	[Header("Pixel Bell")]
	[SerializeField]
	private SpriteRenderer buttonRenderer;

	[SerializeField]
	private Sprite nonInteractableSprite;

	[SerializeField]
	private Sprite defaultSprite;

	[SerializeField]
	private Sprite highlightedSprite;

	[SerializeField]
	private Sprite pressedSprite;

	/// <summary>
	/// True only during the 0.2 second window of Press.
	/// </summary>
	private bool pressing;

	protected override bool CollisionIs2D => true;

	private void Start()
	{
		// The bell starts in the non-interactable look until OnPressableChanged reports that it
		// can be pressed.
		ShowState(HighlightedInteractable.State.NonInteractable);
	}

	protected override void OnPressableChanged()
	{
		ShowState(Pressable ? HighlightedInteractable.State.Interactable : HighlightedInteractable.State.NonInteractable);
	}

	public void SetSprites(Sprite nonInteractableSprite, Sprite defaultSprite, Sprite highlightedSprite, Sprite pressedSprite)
	{
		this.nonInteractableSprite = nonInteractableSprite;
		this.defaultSprite = defaultSprite;
		this.highlightedSprite = highlightedSprite;
		this.pressedSprite = pressedSprite;
		ShowState(HighlightedInteractable.State.NonInteractable);
	}

	public override void ShowState(HighlightedInteractable.State state, bool immediate = false, float transitionTime = 0.15F)
	{
		base.ShowState(state, immediate, transitionTime);
		// The base state is still applied while pressing; only the sprite change is skipped.
		if (!pressing)
		{
			switch (state)
			{
			// States not listed here leave the current sprite unchanged.
			default:
				return;
			case HighlightedInteractable.State.Hidden:
			case HighlightedInteractable.State.NonInteractable:
				buttonRenderer.sprite = nonInteractableSprite;
				return;
			case HighlightedInteractable.State.Interactable:
				buttonRenderer.sprite = defaultSprite;
				return;
			case HighlightedInteractable.State.Highlighted:
				break;
			}
			buttonRenderer.sprite = highlightedSprite;
		}
	}

	protected override void OnBellPressed()
	{
		StartCoroutine(Press());
	}

	protected override void OnCursorExit()
	{
		ShowState(Pressable ? HighlightedInteractable.State.Interactable : HighlightedInteractable.State.NonInteractable);
	}

	protected override bool PressingAllowed()
	{
		// The bell cannot be rung while the hammer is in use.
		return !Singleton<HammerButton>.Instance.Active;
	}

	private IEnumerator Press()
	{
		AudioController.Instance.PlaySound2D("toneless_ring", MixerGroup.None, 0.4f, 0f, new AudioParams.Pitch(0.9f));
		pressing = true;
		buttonRenderer.sprite = pressedSprite;
		yield return new WaitForSeconds(0.2f);
		pressing = false;
		// Always ends as NonInteractable, whatever the Pressable value is.
		ShowState(HighlightedInteractable.State.NonInteractable);
	}
}
