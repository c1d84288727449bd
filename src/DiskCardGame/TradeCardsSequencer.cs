/*
 * Runs the trade event. The player picks one offered card through the base class's ChooseCards,
 * then must give up a card from the Part 3 deck. The AddCardToDeckAndCleanUp override puts this
 * giving step before the base cleanup. The tutorial line shows until the mechanic is marked
 * learned, which happens after a trade completes.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class TradeCardsSequencer : CardSingleChoicesSequencer
{
	[Header("Trade Cards")]
	[SerializeField]
	private Transform selectedCardPosMarker;

	[SerializeField]
	private SelectableCardArray cardArray;

	public IEnumerator TradeCardsSequence(TradeCardsNodeData tradeCardsData)
	{
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TradeCards1");
		if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3TradeCards))
		{
			yield return new WaitForSeconds(0.25f);
			Singleton<TextDisplayer>.Instance.ShowMessage("You'll have to trade one of your cards for one of these.");
		}
		yield return ChooseCards(tradeCardsData);
	}

	protected override IEnumerator AddCardToDeckAndCleanUp(SelectableCard card)
	{
		yield return ChooseCardToGiveAndCompleteTrade(card);
		// The taken card is added to the pile only once the pile has no card operation running.
		yield return new WaitWhile(() => deckPile.DoingCardOperation);
		deckPile.AddToPile(card.transform);
		ProgressionData.SetMechanicLearned(MechanicsConcept.Part3TradeCards);
		yield return base.AddCardToDeckAndCleanUp(card);
	}

	private IEnumerator ChooseCardToGiveAndCompleteTrade(SelectableCard cardToTake)
	{
		Singleton<RuleBookController>.Instance.SetShown(shown: false, offsetView: true);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TradeCards2");
		Singleton<ViewManager>.Instance.SwitchToView(View.Choices, immediate: false, lockAfter: true);
		// The taken card moves to the marker, tilted, while the player chooses what to give.
		Tween.Position(cardToTake.transform, selectedCardPosMarker.position, 0.2f, 0f, Tween.EaseOut);
		Tween.Rotation(cardToTake.transform, new Vector3(85f, 14.5f, 0f), 0.2f, 0f, Tween.EaseOut);
		SelectableCard selectedCard = null;
		// The choices are built from the saved deck as it stands at this moment.
		List<CardInfo> cardsFromCollection = new List<CardInfo>(Part3SaveData.Data.deck.Cards);
		yield return cardArray.SelectCardFrom(cardsFromCollection, deckPile, delegate(SelectableCard c)
		{
			selectedCard = c;
		});
		Tween.Rotation(cardToTake.transform, new Vector3(90f, 0f, 0f), 0.1f, 0f, Tween.EaseOut);
		CardInfo tradingCard = selectedCard.Info;
		selectedCard.SetInteractionEnabled(enabled: false);
		// The given card slides forward and is destroyed at the end of its tween.
		Tween.Position(selectedCard.transform, selectedCard.transform.position + Vector3.forward * 8f, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
		{
			Object.Destroy(selectedCard.gameObject);
		});
		// The given card leaves the saved deck before the base cleanup runs.
		Part3SaveData.Data.deck.RemoveCard(tradingCard);
		yield return new WaitForSeconds(0.25f);
	}
}
