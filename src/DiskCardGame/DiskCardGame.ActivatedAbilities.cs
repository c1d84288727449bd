/*
 * Activated ability costing 1 energy, usable only while the opposing slot holds a card. It plays
 * an attack at that slot, waits for the impact-frame callback, then deals 1 damage to that card.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ActivatedDealDamage : ActivatedAbilityBehaviour
	{
		public override Ability Ability
		{
			get
			{
				return Ability.ActivatedDealDamage;
			}
		}

		protected override int EnergyCost
		{
			get
			{
				return 1;
			}
		}

		protected override bool CanActivate()
		{
			return base.Card.Slot.opposingSlot.Card != null;
		}

		protected override IEnumerator Activate()
		{
			bool impactFrameReached = false;
			base.Card.Anim.PlayAttackAnimation(false, base.Card.Slot.opposingSlot, delegate
			{
				impactFrameReached = true;
			});
			yield return new WaitUntil(() => impactFrameReached);
			yield return base.Card.Slot.opposingSlot.Card.TakeDamage(1, base.Card);
			yield return new WaitForSeconds(0.25f);
			yield break;
		}
	}
}
