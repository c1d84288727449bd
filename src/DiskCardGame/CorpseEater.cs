/*
 * While this card is in the player's hand, it is played automatically into a player slot where a
 * card has just died in combat.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class CorpseEater : AbilityBehaviour
{
	public override Ability Ability => Ability.CorpseEater;

	public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		// The slot must be empty or hold a dead card so this card can take it. Only combat deaths
		// on the player's side count.
		if (fromCombat && deathSlot.IsPlayerSlot && (deathSlot.Card == null || deathSlot.Card.Dead))
		{
			return Singleton<PlayerHand>.Instance.CardsInHand.Contains(base.Card);
		}
		return false;
	}

	public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		yield return new WaitForSeconds(0.5f);
		yield return PreSuccessfulTriggerSequence();
		yield return Singleton<PlayerHand>.Instance.PlayCardOnSlot(base.Card, deathSlot);
		yield return LearnAbility(0.5f);
	}
}
