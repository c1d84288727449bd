/*
 * Any positive damage this card deals to a living card kills that card, with this card as the
 * killer.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class Deathtouch : AbilityBehaviour
{
	public override Ability Ability => Ability.Deathtouch;

	public override bool RespondsToDealDamage(int amount, PlayableCard target)
	{
		// Zero damage, a null target or a target that is already dead doesn't trigger.
		if (amount > 0 && target != null)
		{
			return !target.Dead;
		}
		return false;
	}

	public override IEnumerator OnDealDamage(int amount, PlayableCard target)
	{
		yield return PreSuccessfulTriggerSequence();
		yield return new WaitForSeconds(0.15f);
		target.Anim.LightNegationEffect();
		yield return new WaitForSeconds(0.15f);
		yield return target.Die(wasSacrifice: false, base.Card);
		yield return LearnAbility(0f);
	}
}
