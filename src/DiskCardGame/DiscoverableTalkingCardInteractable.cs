/*
 * Before the discovery dialogue, straightens the first child's local rotation, waits one second,
 * then runs each SpecialCardBehaviour's discovery coroutine on the card in turn.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class DiscoverableTalkingCardInteractable : DiscoverableCardInteractable
{
	protected override IEnumerator PreDialogueSequence()
	{
		Tween.LocalRotation(base.transform.GetChild(0), Quaternion.identity, 0.2f, 0f, Tween.EaseInOut);
		yield return new WaitForSeconds(1f);
		SpecialCardBehaviour[] specialCardBehaviours = Card.GetComponents<SpecialCardBehaviour>();
		foreach (SpecialCardBehaviour specialCardBehaviour in specialCardBehaviours)
		{
			yield return specialCardBehaviour.OnDiscoverInExploration();
		}
	}
}
