/*
 * When this card resolves, it throws away the player's whole hand with death animations, except
 * for ChoosingSlotCard. It then draws four cards from the deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class DrawNewHand : AbilityBehaviour
{
	public override Ability Ability => Ability.DrawNewHand;

	public override bool RespondsToResolveOnBoard()
	{
		return true;
	}

	public override IEnumerator OnResolveOnBoard()
	{
		yield return PreSuccessfulTriggerSequence();
		yield return new WaitForSeconds(0.25f);
		// Excludes ChoosingSlotCard so it isn't destroyed while it is being played.
		List<PlayableCard> handCards = Singleton<PlayerHand>.Instance.CardsInHand.FindAll((PlayableCard x) => x != Singleton<PlayerHand>.Instance.ChoosingSlotCard);
		while (handCards.Count > 0)
		{
			handCards[0].SetInteractionEnabled(enabled: false);
			handCards[0].Anim.PlayDeathAnimation(true);
			// Destruction waits one second so the death animation can play, while the card leaves
			// the hand's list at once.
			UnityEngine.Object.Destroy(handCards[0].gameObject, 1f);
			Singleton<PlayerHand>.Instance.RemoveCardFromHand(handCards[0]);
			handCards.RemoveAt(0);
		}
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < 4; i++)
		{
			yield return Singleton<CardDrawPiles>.Instance.DrawCardFromDeck();
		}
		yield return LearnAbility(0.5f);
	}
}
