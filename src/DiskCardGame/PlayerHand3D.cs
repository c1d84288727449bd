/*
 * Lays out the hand on a 3D table. SetCardPositions, run every frame through the base
 * ManagedUpdate, spreads cards across a horizontal range with a bend in height and rotation. The
 * spread uses a separate expanded range once the hand reaches numCardsToExpand in the default
 * view, and the hovered card's renderer is lifted. Showing and hiding go through an animator and a
 * hand model instead of deactivating the object, and the model's "closed" state follows whether
 * the hand is empty. A separate list keeps cards parked above the hand, centred on a marker, until
 * they reach the hand or the board.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class PlayerHand3D : PlayerHand
{
	[SerializeField]
	private float cardPlacementRangeX = 1.75f;

	[SerializeField]
	private float cardPlacementLeftAnchor = -1.9f;

	[SerializeField]
	private float expandedCardPlacementRangeX = 1.75f;

	[SerializeField]
	private float expandedCardPlacementLeftAnchor = -1.9f;

	/// <summary>
	/// Hand size at which the expanded range and anchor are used, and only in the default view.
	/// </summary>
	[SerializeField]
	private int numCardsToExpand = 6;

	[SerializeField]
	private Animator anim;

	[SerializeField]
	private Transform cardAboveHandMarker;

	private List<PlayableCard> aboveHandCards = new List<PlayableCard>();

	[SerializeField]
	private HandModelChooser modelChooser;

	private const float ABOVE_HAND_CARD_SPACING = 1.75f;

	private const float CARD_PLACEMENT_BOTTOM_ANCHOR = 1.1f;

	private const float SELECTED_CARD_RAISED_Y = 0.1f;

	private const float CARD_PLACEMENT_BEND_ROTATION = -11f;

	private const float CARD_PLACEMENT_BEND_HEIGHT = 0.1f;

	/// <summary>
	/// InDefaultPosition compares against this point with a 0.1 unit tolerance.
	/// </summary>
	public static readonly Vector3 DEFAULT_HAND_POS = new Vector3(1.15f, 3.88f, -5.43f);

	public static readonly Vector3 HIDDEN_HAND_POS = new Vector3(1.15f, 0f, -9f);

	public bool InDefaultPosition => Vector3.Distance(base.transform.position, DEFAULT_HAND_POS) < 0.1f;

	public Vector3 startingEulers { get; private set; }

	private void Awake()
	{
		// Captured once on Awake, before any later rotation of the hand.
		startingEulers = base.transform.eulerAngles;
	}

	public override void ManagedUpdate()
	{
		base.ManagedUpdate();
		modelChooser.Anim.SetBool("closed", base.CardsInHand.Count == 0);
	}

	public override IEnumerator CleanUp()
	{
		yield return base.CleanUp();
		modelChooser.Anim.SetBool("closed", value: true);
	}

	public override void SetShown(bool shown, bool immediate = false)
	{
		// Immediate changes skip the animator and only toggle the model; the object itself is
		// never deactivated here.
		if (immediate)
		{
			modelChooser.SetHandShown(shown);
			return;
		}
		anim.SetBool("shown", shown);
		if (shown)
		{
			modelChooser.SetHandShown(shown: true);
		}
		else
		{
			// When hiding, the model goes away 0.5 s after the animator starts hiding.
			CustomCoroutine.WaitThenExecute(0.5f, delegate
			{
				modelChooser.SetHandShown(shown: false);
			});
		}
	}

	public void MoveCardAboveHand(PlayableCard card)
	{
		// Reparenting here lets SetCardPositions spot the card and move it back under cardsParent
		// once it is in the hand.
		card.transform.parent = cardAboveHandMarker;
		// Drops entries that were destroyed or have since gone to the hand or board before adding
		// this card, and the same card is never added twice.
		ClearAboveHandCards();
		if (!aboveHandCards.Contains(card))
		{
			aboveHandCards.Add(card);
		}
		PositionAboveHandCards();
	}

	public void SetHandShaking(bool shaking)
	{
		anim.SetBool("shaking", shaking);
	}

	private void PositionAboveHandCards()
	{
		// Cards are centred on the marker: with 3 cards, the x offsets are -1.75, 0 and 1.75.
		float leftmostX = cardAboveHandMarker.position.x + ABOVE_HAND_CARD_SPACING * (float)(aboveHandCards.Count - 1) * -0.5f;
		for (int i = 0; i < aboveHandCards.Count; i++)
		{
			float x = leftmostX + (float)i * ABOVE_HAND_CARD_SPACING;
			Vector3 targetPosition = new Vector3(x, cardAboveHandMarker.position.y, cardAboveHandMarker.position.z);
			Tween.Cancel(aboveHandCards[i].transform.GetInstanceID());
			Tween.Position(aboveHandCards[i].transform, targetPosition, 0.2f, 0f, Tween.EaseOut);
		}
	}

	private void ClearAboveHandCards()
	{
		aboveHandCards.RemoveAll((PlayableCard x) => !x || x.InHand || x.OnBoard);
	}

	protected override void OnSelectSlotStartedForCard(PlayableCard card)
	{
		((CardAnimationController3D)card.Anim).SetRendererYPos(0f);
	}

	protected override IEnumerator CleanUpCard(PlayableCard card)
	{
		// Flings the card up and to the side over 0.1 s, waits 0.05 s before the next card, and
		// destroys it 0.2 s later.
		Tween.Position(card.transform, card.transform.position + new Vector3(8f, 5f, 0f), 0.1f, 0f, Tween.EaseIn);
		yield return new WaitForSeconds(0.05f);
		Object.Destroy(card.gameObject, 0.2f);
	}

	protected override void SetCardRotation(Card c, float zRot)
	{
		c.transform.localRotation = Quaternion.Euler(5.5f, 0f, zRot);
	}

	protected override bool CardInteractionLocked()
	{
		// Also locked while the rule book is shown.
		return base.CardInteractionLocked() || (Singleton<RuleBookController>.Instance != null && Singleton<RuleBookController>.Instance.Shown);
	}

	protected override void SetCardPositions()
	{
		bool expanded = Singleton<ViewManager>.Instance.CurrentView == View.Default && base.CardsInHand.Count >= numCardsToExpand;
		float placementRange = (expanded ? expandedCardPlacementRangeX : cardPlacementRangeX);
		float leftAnchor = (expanded ? expandedCardPlacementLeftAnchor : cardPlacementLeftAnchor);
		// The range is divided by the count, so the last card sits one step short of the range
		// end.
		float cardSpacing = placementRange / (float)base.CardsInHand.Count;
		foreach (PlayableCard card in base.CardsInHand)
		{
			// The card choosing a slot is left where it is.
			if (card != null && choosingSlotCard != card)
			{
				if (card.transform.parent == cardAboveHandMarker)
				{
					card.transform.parent = cardsParent;
				}
				int cardIndex = base.CardsInHand.IndexOf(card);
				float xPos = leftAnchor + cardSpacing * (float)cardIndex;
				// bendT becomes index / count mapped to -1..1. Example with 4 cards, range 1.75
				// and anchor -1.9, so spacing is 0.4375: index 0 at x -1.9 gets bendT -1, rotation
				// 11 and y 1.0; index 2 gets bendT 0, no rotation and y 1.1; index 3 gets bendT
				// 0.5, rotation -5.5 and y 1.05.
				float bendT = Mathf.Abs(xPos - leftAnchor) / placementRange;
				bendT = bendT * 2f - 1f;
				float zRot = bendT * CARD_PLACEMENT_BEND_ROTATION;
				float yPos = CARD_PLACEMENT_BOTTOM_ANCHOR + CARD_PLACEMENT_BEND_HEIGHT * (0f - Mathf.Abs(bendT));
				float renderYPos = 0f;
				MainInputInteractable currentInteractable = Singleton<InteractionCursor>.Instance.CurrentInteractable;
				// The hovered card, or an interactable that lists the card among its parents,
				// raises the card unless interaction is locked.
				if (currentInteractable != null && (currentInteractable == card || currentInteractable.ParentInteractables.Contains(card)) && !CardInteractionLocked())
				{
					renderYPos = SELECTED_CARD_RAISED_Y;
				}
				// z is kept, so the depth stacking from OnCardInspected survives layout.
				card.UpdateHandPosition(new Vector3(xPos, yPos, card.transform.localPosition.z));
				((CardAnimationController3D)card.Anim).SetRendererYPos(renderYPos);
				SetCardRotation(card, zRot);
			}
		}
	}
}
