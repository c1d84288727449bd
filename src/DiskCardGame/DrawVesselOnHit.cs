/*
 * Whenever this card takes damage and the side deck still holds cards, it plays a negation effect
 * and draws a card from the side pile.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class DrawVesselOnHit : AbilityBehaviour
{
	public override Ability Ability => Ability.DrawVesselOnHit;

	public override bool RespondsToTakeDamage(PlayableCard source)
	{
		return CardDrawPiles3D.Instance.SideDeck.CardsInDeck > 0;
	}

	public override IEnumerator OnTakeDamage(PlayableCard source)
	{
		yield return PreSuccessfulTriggerSequence();
		base.Card.Anim.StrongNegationEffect();
		yield return new WaitForSeconds(0.4f);
		// Moves to the default view, with pauses, only when it isn't already showing, the same way
		// DrawCreatedCard does.
		if (Singleton<ViewManager>.Instance.CurrentView != View.Default)
		{
			yield return new WaitForSeconds(0.2f);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default);
			yield return new WaitForSeconds(0.2f);
		}
		CardDrawPiles3D.Instance.SidePile.Draw();
		yield return CardDrawPiles3D.Instance.DrawFromSidePile();
		yield return LearnAbility(0.5f);
	}
}
