/*
 * An activated ability costing 1 energy that sets the card's attack bonus to a new random value
 * from 1 to 6 on each use. The bonus is kept in one temporary modification that every activation
 * reuses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class ActivatedRandomPowerEnergy : ActivatedAbilityBehaviour
{
	private const string MOD_ID = "randomPower";

	public override Ability Ability => Ability.ActivatedRandomPowerEnergy;

	protected override int EnergyCost => 1;

	protected override IEnumerator Activate()
	{
		CardModificationInfo cardModificationInfo = base.Card.TemporaryMods.Find((CardModificationInfo x) => x.singletonId == "randomPower");
		if (cardModificationInfo == null)
		{
			cardModificationInfo = new CardModificationInfo();
			cardModificationInfo.singletonId = "randomPower";
			base.Card.AddTemporaryMod(cardModificationInfo);
		}
		int old = cardModificationInfo.attackAdjustment;
		// Rerolls until the value differs from the previous bonus, so each activation visibly
		// changes the attack.
		while (cardModificationInfo.attackAdjustment == old)
		{
			cardModificationInfo.attackAdjustment = Random.Range(1, 7);
		}
		base.Card.OnStatsChanged();
		yield return new WaitForSeconds(0.25f);
	}
}
