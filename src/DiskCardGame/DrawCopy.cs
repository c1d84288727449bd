/*
 * On resolving on the board, adds a card made from this card's own info to the hand and passes no
 * temporary mods to it.
 */
using System.Collections;
using System.Collections.Generic;

namespace DiskCardGame;

public class DrawCopy : DrawCreatedCard
{
	public override Ability Ability => Ability.DrawCopy;

	protected override CardInfo CardToDraw => base.Card.Info;

	protected override List<CardModificationInfo> CardToDrawTempMods => null;

	public override bool RespondsToResolveOnBoard()
	{
		return true;
	}

	public override IEnumerator OnResolveOnBoard()
	{
		yield return PreSuccessfulTriggerSequence();
		yield return CreateDrawnCard();
		yield return LearnAbility(0f);
	}
}
