/*
 * When this card dies, for any reason, it adds a card made from its own info to the hand through
 * the DrawCreatedCard sequence, with no temporary mods passed.
 */
using System.Collections;
using System.Collections.Generic;

namespace DiskCardGame;

public class DrawCopyOnDeath : DrawCreatedCard
{
	public override Ability Ability => Ability.DrawCopyOnDeath;

	protected override CardInfo CardToDraw => base.Card.Info;

	protected override List<CardModificationInfo> CardToDrawTempMods => null;

	public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
	{
		return true;
	}

	public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
	{
		yield return PreSuccessfulTriggerSequence();
		yield return CreateDrawnCard();
		yield return LearnAbility(0.5f);
	}
}
