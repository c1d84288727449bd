/*
 * Replaces the overkill damage step with a coroutine that ends at once, so no overkill damage is
 * dealt.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class MagnificusCombatPhaseManager : CombatPhaseManager3D
	{
		protected override IEnumerator DealOverkillDamage(int damage, CardSlot attackingSlot, CardSlot opposingSlot)
		{
			yield break;
		}
	}
}
