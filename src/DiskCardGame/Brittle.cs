/*
 * Kills its own card once an attack it made has ended.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class Brittle : AbilityBehaviour
{
	/// <summary>
	/// Set when this card targets a slot, so the attack-ended trigger responds only after an attack
	/// that this card started.
	/// </summary>
	private bool startedAttack;

	public override Ability Ability => Ability.Brittle;

	public override bool RespondsToSlotTargetedForAttack(CardSlot slot, PlayableCard attacker)
	{
		return attacker == base.Card;
	}

	public override IEnumerator OnSlotTargetedForAttack(CardSlot slot, PlayableCard attacker)
	{
		startedAttack = true;
		yield break;
	}

	public override bool RespondsToAttackEnded()
	{
		return startedAttack;
	}

	public override IEnumerator OnAttackEnded()
	{
		yield return PreSuccessfulTriggerSequence();
		// The card may already have died during the attack, and in that case no second death is
		// run.
		if (base.Card != null && !base.Card.Dead)
		{
			// Outside Part 2, the board view is shown, with short pauses before and after the
			// death.
			if (!SaveManager.SaveFile.IsPart2)
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.Board);
				yield return new WaitForSeconds(0.1f);
			}
			yield return base.Card.Die(wasSacrifice: false);
			yield return LearnAbility(0.25f);
			if (!SaveManager.SaveFile.IsPart2)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
}
