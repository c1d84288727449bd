/*
 * At the end of its owner's turn, this card adds one bone at its slot. The board view is locked
 * for the animation and unlocked once the sequence finishes.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class BoneDigger : AbilityBehaviour
{
	public override Ability Ability => Ability.BoneDigger;

	public override bool RespondsToTurnEnd(bool playerTurnEnd)
	{
		// A player card (OpponentCard false) responds when playerTurnEnd is true, and an opponent
		// card responds at the opponent's turn end.
		return base.Card.OpponentCard != playerTurnEnd;
	}

	public override IEnumerator OnTurnEnd(bool playerTurnEnd)
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Board, immediate: false, lockAfter: true);
		yield return new WaitForSeconds(0.1f);
		base.Card.Anim.LightNegationEffect();
		yield return PreSuccessfulTriggerSequence();
		yield return Singleton<ResourcesManager>.Instance.AddBones(1, base.Card.Slot);
		yield return new WaitForSeconds(0.1f);
		yield return LearnAbility(0.1f);
		// Releases the lock taken by lockAfter when the view was switched.
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
	}
}
