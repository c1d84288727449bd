/*
 * On resolving on the board, adds a Rabbit card to the hand through the DrawCreatedCard sequence.
 */
using System.Collections;

namespace DiskCardGame;

public class DrawRabbits : DrawCreatedCard
{
	public override Ability Ability => Ability.DrawRabbits;

	protected override CardInfo CardToDraw => CardLoader.GetCardByName("Rabbit");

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
