/*
 * When this card dies in combat while on the board, a MoxRuby is created in the slot it was in.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class DropRubyOnDeath : AbilityBehaviour
{
	public override Ability Ability => Ability.DropRubyOnDeath;

	public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		// Listens to the other-card death event but reacts only to its own card's death, and only
		// when that death came from combat.
		if (card == base.Card && fromCombat)
		{
			return base.Card.OnBoard;
		}
		return false;
	}

	public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		yield return PreSuccessfulTriggerSequence();
		yield return new WaitForSeconds(0.1f);
		yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName("MoxRuby"), base.Card.Slot, 0.1f);
		yield return LearnAbility(0.5f);
	}
}
