/*
 * Activated ability costing 1 energy that plays a negation effect and sound, then adds 3 bones and
 * pauses briefly. Each use trades one energy for three bones.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ActivatedEnergyToBones : ActivatedAbilityBehaviour
	{
		public override Ability Ability
		{
			get
			{
				return Ability.ActivatedEnergyToBones;
			}
		}

		protected override int EnergyCost
		{
			get
			{
				return 1;
			}
		}

		protected override IEnumerator Activate()
		{
			base.Card.Anim.StrongNegationEffect();
			AudioController.Instance.PlaySound2D("creepy_cue_long_lower", MixerGroup.GBCSFX, 1f, 0.625f, null, null, null, null, false);
			AudioController.Instance.PlaySound2D("creepy_cue_long_lower", MixerGroup.GBCSFX, 1f, 0.625f, null, null, null, null, false);
			yield return Singleton<ResourcesManager>.Instance.AddBones(3, null);
			yield return new WaitForSeconds(0.1f);
			yield break;
		}
	}
}
