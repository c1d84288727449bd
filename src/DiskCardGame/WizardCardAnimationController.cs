/*
 * Drives the card animations for wizard battles. Attack and hit animations go to the 3D portrait
 * that WizardBattlePortraitSlot assigns, and do nothing while no portrait is set. Death always
 * plays on the card's own animator, with an optional sound.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
	public class WizardCardAnimationController : CardAnimationController3D
	{
		public WizardBattle3DPortrait WizardPortrait { get; set; }

		protected override void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot)
		{
			if (WizardPortrait != null)
			{
				// OnAttackImpact is passed as the callback, so impact handling runs only when the
				// portrait exists and invokes it.
				WizardPortrait.PlayAttackAnimation(new Action(OnAttackImpact), attackPlayer, targetSlot);
			}
		}

		public override void PlayDeathAnimation(bool playSound = true)
		{
			Anim.SetBool("dying", true);
			Anim.Play("death", 0, 0f);
			if (playSound)
			{
				AudioController.Instance.PlaySound3D("card_death", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), new AudioParams.Repetition(0.05f, ""), null, null, false);
			}
		}

		public override void PlayHitAnimation()
		{
			if (WizardPortrait != null)
			{
				WizardPortrait.PlayHitAnimation();
			}
		}
	}
}
