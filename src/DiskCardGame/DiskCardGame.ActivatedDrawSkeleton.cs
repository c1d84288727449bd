/*
 * Activated ability costing 1 bone that spawns the card named "Skeleton" into the hand, then
 * pauses 0.25 seconds.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ActivatedDrawSkeleton : ActivatedAbilityBehaviour
	{
		public override Ability Ability
		{
			get
			{
				return Ability.ActivatedDrawSkeleton;
			}
		}

		protected override int BonesCost
		{
			get
			{
				return 1;
			}
		}

		protected override IEnumerator Activate()
		{
			yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(CardLoader.GetCardByName("Skeleton"), 0.25f);
			yield return new WaitForSeconds(0.25f);
			yield break;
		}
	}
}
