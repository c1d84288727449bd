/*
 * Variant of the deck slot that works on card pairs: each override finds the SelectableCardPair
 * above the given card and moves, cleans up, disables or destroys the whole pair. The chosen pair
 * is kept in SelectedPair, and the pair's transform rather than the card's is moved onto the slot.
 */
using UnityEngine;

namespace DiskCardGame;

public class SelectCardPairFromDeckSlot : SelectCardFromDeckSlot
{
	public SelectableCardPair SelectedPair { get; private set; }

	protected override void MoveCardToSlot(Transform cardTransform)
	{
		SelectedPair = cardTransform.GetComponentInParent<SelectableCardPair>();
		// The two cards are spread apart before the pair is moved onto the slot.
		SelectedPair.SpreadCards(0.3f);
		base.MoveCardToSlot(SelectedPair.transform);
	}

	protected override void FlyOffCard(SelectableCard card)
	{
		SelectableCardPair pair = card.GetComponentInParent<SelectableCardPair>();
		StartCoroutine(pair.CleanUp(0.25f, Vector3.zero));
	}

	protected override void SetCardDisabled(SelectableCard card)
	{
		SelectableCardPair pair = card.GetComponentInParent<SelectableCardPair>();
		pair.LeftCard.SetInteractionEnabled(enabled: false);
		pair.RightCard.SetInteractionEnabled(enabled: false);
	}

	protected override void DestroyCard(SelectableCard card)
	{
		Object.Destroy(card.GetComponentInParent<SelectableCardPair>().gameObject);
	}
}
