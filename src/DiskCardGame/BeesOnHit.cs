/*
 * Whenever this card takes damage, from any source, it plays a negation effect and adds a Bee card
 * to the hand through the DrawCreatedCard spawning sequence.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class BeesOnHit : DrawCreatedCard
{
	public override Ability Ability => Ability.BeesOnHit;

	protected override CardInfo CardToDraw => CardLoader.GetCardByName("Bee");

	public override bool RespondsToTakeDamage(PlayableCard source)
	{
		return true;
	}

	public override IEnumerator OnTakeDamage(PlayableCard source)
	{
		yield return PreSuccessfulTriggerSequence();
		base.Card.Anim.StrongNegationEffect();
		yield return new WaitForSeconds(0.4f);
		yield return CreateDrawnCard();
		yield return LearnAbility(0.5f);
	}
}
