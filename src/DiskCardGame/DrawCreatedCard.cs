/*
 * Base for abilities that put a newly made card into the hand. Subclasses name the card, any
 * temporary mods and the view to show, then call CreateDrawnCard from their trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public abstract class DrawCreatedCard : AbilityBehaviour
{
	protected abstract CardInfo CardToDraw { get; }

	protected virtual List<CardModificationInfo> CardToDrawTempMods => null;

	protected virtual View DrawCardView => View.Default;

	protected IEnumerator CreateDrawnCard()
	{
		// The camera moves only when needed, with short pauses on both sides of the switch. When
		// the view is already correct, the card spawns at once.
		if (Singleton<ViewManager>.Instance.CurrentView != DrawCardView)
		{
			yield return new WaitForSeconds(0.2f);
			Singleton<ViewManager>.Instance.SwitchToView(DrawCardView);
			yield return new WaitForSeconds(0.2f);
		}
		yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(CardToDraw, CardToDrawTempMods, 0.25f);
		yield return new WaitForSeconds(0.45f);
		yield return LearnAbility(0.1f);
	}
}
