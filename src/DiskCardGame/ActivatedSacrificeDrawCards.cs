/*
 * An activated ability that draws three cards from the deck one after another, then kills its own
 * card as a non-sacrifice death with itself as the killer.
 */
using System.Collections;

namespace DiskCardGame;

public class ActivatedSacrificeDrawCards : ActivatedAbilityBehaviour
{
	public override Ability Ability => Ability.ActivatedSacrificeDrawCards;

	protected override IEnumerator Activate()
	{
		for (int i = 0; i < 3; i++)
		{
			yield return Singleton<CardDrawPiles>.Instance.DrawCardFromDeck();
		}
		yield return base.Card.Die(wasSacrifice: false, base.Card);
	}
}
