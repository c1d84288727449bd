/*
 * While this card is on the board, whenever another card on its own side dies, it creates that
 * card again in the death slot and kills it, so that card dies a second time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class DoubleDeath : AbilityBehaviour
{
	/// <summary>
	/// Infos of the cards being revived. The response check ignores the second death, which
	/// prevents an endless revive-and-kill loop, and the list is cleared when the sequence ends.
	/// </summary>
	private List<CardInfo> currentlyResurrectingCards = new List<CardInfo>();

	public override Ability Ability => Ability.DoubleDeath;

	public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		if (base.Card.OnBoard && deathSlot.Card != null && deathSlot.Card.OpponentCard == base.Card.OpponentCard && deathSlot.Card != base.Card && !currentlyResurrectingCards.Contains(deathSlot.Card.Info))
		{
			// Requires the dying card to still be in its slot at the time of the check.
			return deathSlot.Card == card;
		}
		return false;
	}

	public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		yield return PreSuccessfulTriggerSequence();
		currentlyResurrectingCards.Add(deathSlot.Card.Info);
		yield return Singleton<BoardManager>.Instance.CreateCardInSlot(deathSlot.Card.Info, deathSlot, 0.1f);
		yield return new WaitForSeconds(0.1f);
		// The re-created card may already have left the slot, so the kill is guarded.
		if (deathSlot.Card != null)
		{
			yield return deathSlot.Card.Die(wasSacrifice: false, base.Card);
		}
		yield return LearnAbility(0.5f);
		currentlyResurrectingCards.Clear();
	}
}
