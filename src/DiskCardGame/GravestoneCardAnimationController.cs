/*
 * Animates a stone gravestone card. A separate arm Animator plays the attack clips, and a
 * damage-mark renderer is flashed on each hit. On death, the card either glitches its stats layer
 * away or fades it out while the die clip plays.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
	public class GravestoneCardAnimationController : CardAnimationController3D
	{

        public void PlayGlitchOutAnimation()
        {
            GlitchOutAssetEffect.GlitchModel(statsLater.transform, false, true);
        }

		public override void PlayRiffleSound()
		{
			AudioController.Instance.PlaySound3D("stone_object_short#3", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, null, null, false);
		}

		public override void PlayQuickRiffleSound()
		{
			this.PlayRiffleSound();
		}

		public override void PlayHitAnimation()
		{
			AudioController.Instance.PlaySound3D("card_attack_damage", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
			this.Anim.Play("takehit", 0, 0f);
			this.FlashDamageMarks();
			this.damageParticles.Play();
		}

		/// <summary>
		/// Roughly one death in three (Random.value below 0.33) runs only the glitch effect and
		/// returns, skipping the die clip, particles and sound whatever playSound says. Otherwise
		/// the stats layer's _FadeColor goes to black over 0.35 seconds. Its material is then
		/// swapped for fadeMaterial, whose _Color fades to transparent over another 0.35 seconds.
		/// </summary>
		public override void PlayDeathAnimation(bool playSound = true)
		{
			if (UnityEngine.Random.value < 0.33f)
			{
				PlayGlitchOutAnimation();
                return;
			}
			Pixelplacement.Tween.ShaderColor(PlayableCard.StatsLayer.Material, "_FadeColor", Color.black, 0.35f, 0f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, delegate
			{
				PlayableCard.StatsLayer.Material = fadeMaterial;
				Pixelplacement.Tween.ShaderColor(PlayableCard.StatsLayer.Material, "_Color", new Color(0f, 0f, 0f, 0f), 0.35f, 0f, Pixelplacement.Tween.EaseLinear, Pixelplacement.Tween.LoopType.None, null, null, true);

			}, true);

			this.Anim.Play("die", 0, 0f);
			this.PlayDeathParticles();
			if (playSound)
			{
				AudioController.Instance.PlaySound3D("card_death", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), new AudioParams.Repetition(0.05f, ""), null, null, false);
			}
		}

		/// <summary>
		/// Moves the arm and the damage marks to match the flipped orientation, using fixed local
		/// rotations and positions for each case.
		/// </summary>
		public override void SetCardRendererFlipped(bool flipped)
		{
			this.armAnim.transform.localEulerAngles = (flipped ? new Vector3(-270f, 90f, -90f) : new Vector3(-90f, 0f, 0f));
			this.armAnim.transform.localPosition = (flipped ? new Vector3(0f, -0.1f, -0.1f) : new Vector3(0f, 0.24f, -0.1f));
			this.damageMarks.transform.localPosition = (flipped ? new Vector3(0.19f, -0.37f, -0.01f) : new Vector3(-0.21f, -0.1f, -0.01f));
		}

		protected override void NegationEffect(bool strong)
		{
			this.Anim.Play("shake", 0, 0f);
		}

		/// <summary>
		/// The sound event id is built from the target, giving gravestone_card_attack_player or
		/// gravestone_card_attack_creature.
		/// </summary>
		protected override void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot)
		{
			this.Anim.Play("shake", 0, 0f);
			this.armAnim.gameObject.SetActive(true);
			this.armAnim.Play(attackPlayer ? "attack_player" : "attack_creature", 0, 0f);
			string eventId = "gravestone_card_attack_" + (attackPlayer ? "player" : "creature");
			AudioController.Instance.PlaySound3D(eventId, MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), new AudioParams.Repetition(0.05f, ""), null, null, false);
		}

		/// <summary>
		/// Keeps the marks' RGB and only changes alpha. It snaps to 1 over 0.01 seconds, then fades
		/// to 0 over 0.15 seconds after a 0.275-second delay, so the marks are visible for about
		/// 0.28 seconds.
		/// </summary>
		private void FlashDamageMarks()
		{
			Color colorTo = new Color(this.damageMarks.material.color.r, this.damageMarks.material.color.g, this.damageMarks.material.color.b, 0f);
			Color colorTo2 = new Color(this.damageMarks.material.color.r, this.damageMarks.material.color.g, this.damageMarks.material.color.b, 1f);
			Pixelplacement.Tween.ShaderColor(this.damageMarks.material, "_Color", colorTo2, 0.01f, 0f, null, Pixelplacement.Tween.LoopType.None, null, null, true);
			Pixelplacement.Tween.ShaderColor(this.damageMarks.material, "_Color", colorTo, 0.15f, 0.275f, null, Pixelplacement.Tween.LoopType.None, null, null, true);
		}

		/// <summary>
		/// Unparents the particles so they outlive the card, resets their scale to one because the
		/// parent no longer scales them, and destroys them after 6 seconds. Once destroyed, the
		/// null check skips later calls.
		/// </summary>
		private void PlayDeathParticles()
		{
			if(deathParticles != null)
			{
				deathParticles.transform.parent = null;
				deathParticles.transform.localScale = Vector3.one;
				deathParticles.gameObject.SetActive(true);
				UnityEngine.Object.Destroy(deathParticles.gameObject, 6f);
			}
		}

		[SerializeField]
		private Animator armAnim;

		[SerializeField]
		private Renderer damageMarks;

		[SerializeField]
		private ParticleSystem damageParticles;

		[SerializeField]
		private ParticleSystem deathParticles;

		[SerializeField]
		private RenderStatsLayer statsLater;

		[SerializeField]
		private Material fadeMaterial;
	}
}
