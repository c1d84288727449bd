/*
 * On resolving on the board, adds an Ant card to the hand through the DrawCreatedCard sequence.
 */
using System.Collections;

namespace DiskCardGame;

public class DrawAnt : DrawCreatedCard
{
	public override Ability Ability => Ability.DrawAnt;

	protected override CardInfo CardToDraw => CardLoader.GetCardByName("Ant");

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
