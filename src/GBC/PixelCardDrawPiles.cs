/*
 * Manages draws for this card game from the deck stored in SaveData. The opening hand is four
 * cards, taken from a fixed list when one is supplied and otherwise from the deck's fair-hand
 * selection. A mulligan puts every hand card back into the deck, slides the cards off screen, and
 * then deals a new opening hand.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class PixelCardDrawPiles : CardDrawPiles
{
	private const int STARTING_HAND_SIZE = 4;

	protected override List<CardInfo> DeckData => SaveData.Data.deck.Cards;

	protected override bool Exhausted => Deck.CardsInDeck == 0;

	public IEnumerator MulliganHand()
	{
		Singleton<PlayerHand>.Instance.SetCardsInteractionEnabled(false);
		List<PlayableCard> list = new List<PlayableCard>(Singleton<PlayerHand>.Instance.CardsInHand);
		// Works on a reversed copy because RemoveCardFromHand changes CardsInHand during the loop,
		// and the last card in the hand leaves first.
		list.Reverse();
		foreach (PlayableCard card in list)
		{
			Deck.AddCard(card.Info);
			Singleton<PlayerHand>.Instance.RemoveCardFromHand(card);
			Tween.LocalPosition(card.transform, card.transform.localPosition + Vector3.right * 5f, 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate
			{
				Object.Destroy(card.gameObject);
			});
			yield return new WaitForSeconds(0.05f);
		}
		yield return DrawOpeningHand(null);
	}

	public override IEnumerator DrawOpeningHand(List<CardInfo> fixedHand)
	{
		// A null or empty fixedHand falls back to Deck.GetFairHand(STARTING_HAND_SIZE).
		List<CardInfo> hand = ((fixedHand != null && fixedHand.Count > 0) ? fixedHand : Deck.GetFairHand(STARTING_HAND_SIZE));
		for (int i = 0; i < STARTING_HAND_SIZE; i++)
		{
			// If the chosen hand has fewer than four cards, the remaining draws call
			// DrawCardFromDeck with no specified card.
			if (i < hand.Count)
			{
				yield return DrawCardFromDeck(hand[i]);
			}
			else
			{
				yield return DrawCardFromDeck();
			}
		}
	}

	protected override IEnumerator ChooseDraw(int numDrawnThisPhase)
	{
		// When the deck is empty, no card is drawn; Exhausted is true in that case.
		if (Deck.CardsInDeck > 0)
		{
			yield return DrawCardFromDeck();
		}
	}

	protected override IEnumerator PlayExhaustedDialogue()
	{
		yield return Singleton<TextBox>.Instance.ShowUntilInput("You are out of cards. Starvation sets in!", TextBox.Style.Neutral, null, TextBox.ScreenPosition.ForceTop);
	}
}
