/*
 * When the player plays another card and this conduit then belongs to a circuit, it refills energy
 * and prevents the next energy loss.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DiskCardGame;

public class ConduitEnergy : Conduit
{
	public override Ability Ability => Ability.ConduitEnergy;

	public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
	{
		// The manager is created and the circuits are recomputed inside the response check, so
		// CompletesCircuit sees the board with the newly resolved card.
		TryCreateConduitManager();
		Singleton<ConduitCircuitManager>.Instance.UpdateCircuits();
		return !otherCard.OpponentCard && CompletesCircuit();
	}

	public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
	{
		yield return PreSuccessfulTriggerSequence();
		yield return Singleton<ResourcesManager>.Instance.RefreshEnergy();
		Singleton<ResourcesManager>.Instance.PreventNextEnergyLoss();
	}

	public bool CompletesCircuit()
	{
		// The conduit counts as completing a circuit if any player slot lists it among that slot's
		// conduits.
		foreach (CardSlot playerSlot in Singleton<BoardManager>.Instance.GetSlots(playerSlots: true))
		{
			if (Singleton<ConduitCircuitManager>.Instance.GetConduitsForSlot(playerSlot).Contains(base.Card))
			{
				return true;
			}
		}
		return false;
	}
}
