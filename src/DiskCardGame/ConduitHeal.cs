/*
 * At the end of its owner's turn, this conduit fully heals each occupied owner slot that lists it
 * among the slot's conduits.
 */
using System.Collections;
using System.Collections.Generic;

namespace DiskCardGame;

public class ConduitHeal : Conduit
{
	public override Ability Ability => Ability.ConduitHeal;

	public override bool RespondsToTurnEnd(bool playerTurnEnd)
	{
		return base.Card.OpponentCard != playerTurnEnd;
	}

	public override IEnumerator OnTurnEnd(bool playerTurnEnd)
	{
		// Makes the trigger sequence play once even when several cards are healed.
		bool successfulTriggerShown = false;
		List<CardSlot> list = (base.Card.OpponentCard ? Singleton<BoardManager>.Instance.OpponentSlotsCopy : Singleton<BoardManager>.Instance.PlayerSlotsCopy);
		foreach (CardSlot slot in list)
		{
			if (slot.Card != null && Singleton<ConduitCircuitManager>.Instance.GetConduitsForSlot(slot).Contains(base.Card))
			{
				if (!successfulTriggerShown)
				{
					yield return PreSuccessfulTriggerSequence();
				}
				successfulTriggerShown = true;
				// Heals by the missing amount: a card at 1 of 3 max health heals 2.
				slot.Card.HealDamage(slot.Card.MaxHealth - slot.Card.Health);
			}
		}
	}
}
