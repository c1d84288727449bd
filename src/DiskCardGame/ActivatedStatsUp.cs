/*
 * An activated ability costing 2 bones that raises the card's attack and health by one per use,
 * then refreshes the displayed stats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class ActivatedStatsUp : ActivatedAbilityBehaviour
{
	private const string MOD_ID = "statsUp";

	public override Ability Ability => Ability.ActivatedStatsUp;

	protected override int BonesCost => 2;

	protected override IEnumerator Activate()
	{
		// Reuses the single temporary mod tagged with this singleton id, so activations add up on
		// it instead of adding new mods: three uses give +3/+3.
		CardModificationInfo cardModificationInfo = base.Card.TemporaryMods.Find((CardModificationInfo x) => x.singletonId == "statsUp");
		if (cardModificationInfo == null)
		{
			cardModificationInfo = new CardModificationInfo();
			cardModificationInfo.singletonId = "statsUp";
			base.Card.AddTemporaryMod(cardModificationInfo);
		}
		cardModificationInfo.attackAdjustment++;
		cardModificationInfo.healthAdjustment++;
		base.Card.OnStatsChanged();
		yield return new WaitForSeconds(0.25f);
	}
}
