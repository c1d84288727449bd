/*
 * Gives each card the player draws an extra ability when the card's tribe matches the totem's top
 * piece. The ability comes from the totem's bottom piece. The first draw of a given card name in a
 * battle gets a full animation. It locks the view, plays the totem activation, flips the card in
 * hand and applies the mod mid-flip. Later draws of that name only start the totem activation and
 * add the mod at once. The set of names already animated is cleared when the battle ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class CardGainAbility : TotemTriggerReceiver
	{
		public override void OnBattleEnd()
		{
			// Resets the record so that the first matching draw in the next battle gets the full
			// animation again.
			this.cardIdsThatHaveShownAnimation.Clear();
		}

		public override bool RespondsToOtherCardDrawn(PlayableCard card)
		{
			// The receiver ignores the opponent's totem and reacts only when the drawn card
			// belongs to the tribe on the totem's top piece.
			return !(this.Totem is OpponentTotem) && card.Info.IsOfTribe(this.Data.top.prerequisites.tribe);
		}

		public override IEnumerator OnOtherCardDrawn(PlayableCard card)
		{
			// A bottom piece with Ability.None grants nothing, so the coroutine ends without any
			// animation.
			if (this.Data.bottom.effectParams.ability != Ability.None)
			{
				if (this.DoShowCardAnimation(card))
				{
					// Keyed by card name, so two copies of the same card share one animation per
					// battle.
					this.cardIdsThatHaveShownAnimation.Add(card.Info.name);
					if (Singleton<ViewManager>.Instance.Controller.LockState != ViewLockState.Locked || Singleton<ViewManager>.Instance.CurrentView == View.Default)
					{
						if (Singleton<ViewManager>.Instance.Controller.CurrentControlModeAllowsView(View.Default))
						{
							Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
						}
					}
					// The current lock state is saved so it can be restored after the forced lock
					// below.
					ViewLockState lockState = Singleton<ViewManager>.Instance.Controller.LockState;
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
					yield return this.Totem.ShowActivation();
					card.SetInteractionEnabled(false);
					yield return card.FlipInHand(delegate()
					{
						this.AddModToCard(card);
						// Interaction is switched off again right after the mod is applied, so it
						// stays off until the 0.25 s wait ends.
						card.SetInteractionEnabled(false);
					});
					yield return new WaitForSeconds(0.25f);
					card.SetInteractionEnabled(true);
					Singleton<ViewManager>.Instance.Controller.LockState = lockState;
				}
				else
				{
					// The activation runs as a separate coroutine, so the mod is added without
					// waiting for it.
					base.StartCoroutine(this.Totem.ShowActivation());
					this.AddModToCard(card);
				}
			}
			yield break;
		}

		private void AddModToCard(PlayableCard card)
		{
			// Each call builds a new temporary mod flagged as coming from a totem, holding the
			// single ability from the bottom piece.
			CardModificationInfo cardModificationInfo = new CardModificationInfo();
			cardModificationInfo.fromTotem = true;
			cardModificationInfo.abilities.Add(this.Data.bottom.effectParams.ability);
			card.AddTemporaryMod(cardModificationInfo);
		}

		private bool DoShowCardAnimation(PlayableCard card)
		{
			return !this.cardIdsThatHaveShownAnimation.Contains(card.Info.name);
		}

		private List<string> cardIdsThatHaveShownAnimation = new List<string>();
	}
}
