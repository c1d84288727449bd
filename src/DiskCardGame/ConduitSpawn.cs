/*
 * Base for conduits that, at the end of their owner's turn, create a card in each empty owner slot
 * that lists this conduit among its conduits. Subclasses choose the card by returning a name from
 * GetSpawnCardId, which is called once for each slot filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public abstract class ConduitSpawn : Conduit
{
	protected abstract string GetSpawnCardId();

	public override bool RespondsToTurnEnd(bool playerTurnEnd)
	{
		return base.Card.OpponentCard != playerTurnEnd;
	}

	public override IEnumerator OnTurnEnd(bool playerTurnEnd)
	{
		// Makes the trigger sequence play once even when several slots are filled in the same
		// turn.
		bool successfulTriggerShown = false;
		List<CardSlot> list = (base.Card.OpponentCard ? Singleton<BoardManager>.Instance.OpponentSlotsCopy : Singleton<BoardManager>.Instance.PlayerSlotsCopy);
		foreach (CardSlot slot in list)
		{
			// Only empty slots are used, so cards already in the circuit are never replaced.
			if (slot.Card == null && Singleton<ConduitCircuitManager>.Instance.GetConduitsForSlot(slot).Contains(base.Card))
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.Board);
				yield return new WaitForSeconds(0.05f);
				if (!successfulTriggerShown)
				{
					yield return PreSuccessfulTriggerSequence();
				}
				successfulTriggerShown = true;
				yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName(GetSpawnCardId()), slot, 0.1f);
			}
		}
		yield return new WaitForSeconds(0.2f);
	}
}
