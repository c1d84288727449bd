/*
 * Gives the combat phase its pixel-style visuals. A direct attack starts the attacking card's
 * player-attack animation with an empty callback and returns at once. Excess lethal damage is
 * shown on a panel that is active only while it runs. Overkill damage on a queued card is marked
 * by a short negation flash before the damage and a text box after it.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelCombatPhaseManager : CombatPhaseManager
{
	[SerializeField]
	private ExcessDamagePanel excessDamagePanel;

	protected override IEnumerator VisualizeCardAttackingDirectly(CardSlot attackingSlot, CardSlot targetSlot, int damage)
	{
		// The empty callback and the immediate yield break mean the combat phase does not wait for
		// this animation to finish.
		attackingSlot.Card.Anim.PlayAttackAnimation(attackPlayer: true, targetSlot, delegate
		{
		});
		yield break;
	}

	protected override IEnumerator VisualizeExcessLethalDamage(int excessDamage, SpecialBattleSequencer specialSequencer)
	{
		excessDamagePanel.gameObject.SetActive(value: true);
		yield return excessDamagePanel.ShowExcessDamage(excessDamage);
		excessDamagePanel.gameObject.SetActive(value: false);
	}

	protected override IEnumerator PreOverkillDamage(PlayableCard queuedCard)
	{
		// Flashes the queued card between short pauses of 0.1 and 0.2 seconds.
		yield return new WaitForSeconds(0.1f);
		queuedCard.Anim.LightNegationEffect();
		yield return new WaitForSeconds(0.2f);
	}

	protected override IEnumerator PostOverkillDamage(PlayableCard queuedCard)
	{
		yield return Singleton<TextBox>.Instance.ShowUntilInput(string.Format(Localization.Translate("{0} was dealt overkill damage!"), queuedCard.Info.DisplayedNameLocalized), TextBox.Style.Neutral, null, TextBox.ScreenPosition.ForceBottom);
		yield return new WaitForSeconds(0.1f);
	}
}
