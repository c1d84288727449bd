/*
 * Gives the player's cards a death shield. ActivateSequence waits out the exit animation and
 * switches to the board view. It then adds a temporary DeathShield mod to every player card that
 * has no shield. Shields are reset on every occupied player slot afterwards. The item can be used
 * only if at least one player card lacks a shield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public class ShieldGeneratorItem : ConsumableItem
	{
		public static void AddShieldsToCards(List<PlayableCard> addShields, List<CardSlot> resetShieldsSlots)
		{
			foreach (PlayableCard playableCard in addShields)
			{
				CardModificationInfo cardModificationInfo = new CardModificationInfo(Ability.DeathShield);
				// The check runs before the mod is added, so DeathShield goes into hiddenAbilities
				// only for cards that did not already have the ability.
				if (!playableCard.HasAbility(Ability.DeathShield))
				{
					playableCard.Status.hiddenAbilities.Add(Ability.DeathShield);
				}
				playableCard.AddTemporaryMod(cardModificationInfo);
			}
			foreach (CardSlot cardSlot in resetShieldsSlots)
			{
				// The reset pass covers every occupied slot in the second list, including cards
				// that already had a shield before this call.
				if (cardSlot.Card != null)
				{
					cardSlot.Card.ResetShield();
				}
			}
		}

		public override IEnumerator ActivateSequence()
		{
			this.PlayExitAnimation();
			yield return new WaitForSeconds(0.25f);
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
			yield return new WaitForSeconds(0.25f);
			ShieldGeneratorItem.AddShieldsToCards(this.GetValidTargets(), Singleton<BoardManager>.Instance.PlayerSlotsCopy);
			yield return new WaitForSeconds(0.75f);
			yield break;
		}

		public override bool ExtraActivationPrerequisitesMet()
		{
			return this.GetValidTargets().Count > 0;
		}

		public override void OnExtraActivationPrerequisitesNotMet()
		{
			base.OnExtraActivationPrerequisitesNotMet();
		}

		private List<PlayableCard> GetValidTargets()
		{
			// Player cards on the board that have no shield yet; opponent cards are never
			// included.
			return Singleton<BoardManager>.Instance.CardsOnBoard.FindAll((PlayableCard x) => !x.OpponentCard && !x.HasShield());
		}

	}
}
