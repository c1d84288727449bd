/*
 * Activated ability costing 2 bones that heals the card by MaxHealth minus Health, restoring it to
 * full. At full health the heal is 0.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ActivatedHeal : ActivatedAbilityBehaviour
	{
		public override Ability Ability
		{
			get
			{
				return Ability.ActivatedHeal;
			}
		}

		protected override int BonesCost
		{
			get
			{
				return 2;
			}
		}

		protected override IEnumerator Activate()
		{
			base.Card.HealDamage(base.Card.MaxHealth - base.Card.Health);
			yield return new WaitForSeconds(0.25f);
			yield break;
		}
	}
}
