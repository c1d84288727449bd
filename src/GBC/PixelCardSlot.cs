/*
 * A board slot drawn with sprites that uses 2D collision. Its look switches between a default
 * sprite and a highlighted sprite with a visible border, depending on the highlight state.
 * Hovering over a slot that holds a card previews the card, highlights the slot and plays a riffle
 * sound. The border color also marks whether the slot is part of a conduit circuit.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelCardSlot : CardSlot
{
	[Header("Pixel Slot")]
	[SerializeField]
	private SpriteRenderer slotRenderer;

	[SerializeField]
	private GameObject border;

	[SerializeField]
	private Sprite defaultSprite;

	[SerializeField]
	private Sprite highlightedSprite;

	protected override bool CollisionIs2D => true;

	/// <summary>
	/// New sprites take effect at once. With unchangedState, the border's current visibility
	/// decides which sprite is shown; otherwise the slot is reset to Interactable.
	/// </summary>
	public void SetSprites(Sprite defaultSprite, Sprite highlightedSprite, bool flipY = false, bool unchangedState = false)
	{
		this.defaultSprite = defaultSprite;
		this.highlightedSprite = highlightedSprite;
		slotRenderer.flipY = flipY;
		if (unchangedState)
		{
			slotRenderer.sprite = border.activeSelf ? highlightedSprite : defaultSprite;
		}
		else
		{
			ShowState(HighlightedInteractable.State.Interactable, immediate: false, 0.15f);
		}
	}

	public override void ShowState(HighlightedInteractable.State state, bool immediate = false, float transitionTime = 0.15F)
	{
		base.ShowState(state, immediate, transitionTime);
		// Every state except Highlighted shows the default sprite with no border, so Hidden and
		// NonInteractable look the same as Interactable here.
		switch (state)
		{
		case HighlightedInteractable.State.Hidden:
		case HighlightedInteractable.State.NonInteractable:
		case HighlightedInteractable.State.Interactable:
			slotRenderer.sprite = defaultSprite;
			border.SetActive(value: false);
			break;
		case HighlightedInteractable.State.Highlighted:
			slotRenderer.sprite = highlightedSprite;
			border.SetActive(value: true);
			break;
		}
	}

	protected override void OnCursorSelectEnd()
	{
		// The base selection-start behaviour runs when the cursor selection ends, and the override
		// below makes the start event do nothing.
		base.OnCursorSelectStart();
	}

	protected override void OnCursorSelectStart()
	{
	}

	protected override void OnCursorEnterWithCard()
	{
		// The card is previewed before the slot is highlighted, and the card's own riffle sound
		// plays on hover.
		Singleton<CardPreviewPanel>.Instance.DisplayCard(base.Card.RenderInfo, base.Card);
		ShowState(HighlightedInteractable.State.Highlighted);
		base.Card.Anim.PlayRiffleSound();
	}

	protected override void DisplayInConduitCircuit(bool inCircuit)
	{
		base.DisplayInConduitCircuit(inCircuit);
		// Circuit slots get a dark blue border and other slots a near-white one. The color shows
		// only while Highlighted has the border active.
		border.GetComponent<SpriteRenderer>().color = (inCircuit ? GameColors.Instance.darkBlue : GameColors.Instance.nearWhite);
	}
}
