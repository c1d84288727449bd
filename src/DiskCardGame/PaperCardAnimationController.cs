/*
 * Animates paper cards, mostly through Animator triggers and bools. Three flags coordinate the
 * calls: deathAnimationStarted blocks hover and hit animations once dying begins, hovering blocks
 * shaking and landing dust, and shaking records the last shaking state set. A static offset is
 * shared by every instance, so shaking cards start their loop at different phases. Particle
 * objects are restarted by toggling them off and on, or cloned so the template stays reusable.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
	public class PaperCardAnimationController : CardAnimationController3D
	{
        public void PlayGlitchOutAnimation()
        {
            GlitchOutAssetEffect.GlitchModel(PlayableCard.StatsLayer.Renderer.transform, false, true);
        }




        /// <summary>
        /// Deactivating and reactivating restarts the object even when it is already active.
        /// </summary>
        public void PlayBloodCostParticles()
        {
            bloodCostParticles.gameObject.SetActive(false);
            bloodCostParticles.gameObject.SetActive(true);
        }

        /// <summary>
        /// Marking fades the marker's alpha from 0 to 1 over 0.25 seconds, then ping-pongs it
        /// between 1 and 0.5 once per second. Unmarking cancels the tweens keyed to the material,
        /// fades alpha to 0 and then deactivates the marker. The RGB values are read once at the
        /// start and kept throughout.
        /// </summary>
        public void SetMarkedForFishHook(bool marked)
        {
            Color c = fishHookMarker.material.color;
            if (marked)
            {
                fishHookMarker.gameObject.SetActive(true);
                fishHookMarker.material.color = new Color(c.r, c.g, c.b, 0);
                Pixelplacement.Tween.ShaderColor(fishHookMarker.material, "_Color", new Color(c.r, c.g, c.b, 1f), 0.25f, 0f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.None, null, delegate
                {
                    Pixelplacement.Tween.ShaderColor(fishHookMarker.material, "_Color", new Color(c.r, c.g, c.b, 0.5f), 1f, 0f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.PingPong, null, null, true);
                }, true);
            }
            else
            {
                Pixelplacement.Tween.Cancel(fishHookMarker.material.GetInstanceID());
                Pixelplacement.Tween.ShaderColor(fishHookMarker.material, "_Color", new Color(c.r, c.g, c.b, 0), 0.25f, 0f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.None, null, delegate
                {
                    fishHookMarker.gameObject.SetActive(false);
                }, true);
            }
        }

		public override void PlayRiffleSound()
		{
			AudioController.Instance.PlaySound3D("card", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, null, null, new AudioParams.Randomization(true), null, false);
		}

		public override void PlayQuickRiffleSound()
		{
			AudioController.Instance.PlaySound3D("cardquick", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, null, null, new AudioParams.Randomization(true), null, false);
        }

        public override void PlaySacrificeSound()
        {
            AudioController.Instance.PlaySound3D("sacrifice_default", MixerGroup.TableObjectsSFX, transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
        }

        /// <summary>
        /// Setting the trigger on both mark and unmark lets the Animator react to either change.
        /// The sound plays only when a card is marked.
        /// </summary>
        public override void SetMarkedForSacrifice(bool marked)
        {
            base.SetMarkedForSacrifice(marked);
            Anim.SetBool("marked", marked);
            Anim.SetTrigger("sacrifice_selected");
            if (marked)
            {
                AudioController.Instance.PlaySound3D("sacrifice_mark", MixerGroup.TableObjectsSFX, transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
            }
        }

        public override void FakeFlipFacedown(bool immediate = false)
        {
            base.FakeFlipFacedown(immediate);
            Anim.Play("card_fakeflip_facedown", 0, immediate ? 1f : 0f);
        }

		/// <summary>
		/// Ignored once the death animation has begun. The trigger is reset before being set, so a
		/// pending hover trigger is not left queued behind the new one.
		/// </summary>
		public override void SetHovering(bool hovering)
		{
			if (!this.deathAnimationStarted)
			{
				this.hovering = hovering;
				if (hovering)
				{
					this.Anim.ResetTrigger("hover");
					this.Anim.SetTrigger("hover");
				}
				this.Anim.SetBool("hovering", hovering);
			}
		}

		/// <summary>
		/// Ignored while hovering. Each shaking card advances the shared offset by 0.25 and starts
		/// the shaking clip at that normalized time. The offset runs 0.25, 0.5, 0.75, 1.0, then
		/// 1.25 exceeds 1 and resets to 0. Only the card whose info name is Squirrel swaps
		/// portraits with the shaking state.
		/// </summary>
		public override void SetShaking(bool shaking)
		{
			if (!this.hovering)
			{
				this.Anim.SetBool("shaking", shaking);
				this.shaking = shaking;
				if (shaking)
				{
					PaperCardAnimationController.shakeOffset += 0.25f;
					if (PaperCardAnimationController.shakeOffset > 1f)
					{
						PaperCardAnimationController.shakeOffset = 0f;
					}
					this.Anim.Play("shaking", 0, PaperCardAnimationController.shakeOffset);
				}
				else
				{
					this.Anim.Play("light_shake", 0, 0f);
				}
				if (this.PlayableCard != null
                  && this.PlayableCard.Info.name == "Squirrel")
				{
					if (shaking)
					{
						this.PlayableCard.SwitchToAlternatePortrait();
					}
					else
					{
						this.PlayableCard.SwitchToDefaultPortrait();
					}
				}
			}
		}

		/// <summary>
		/// A strong negation plays the full riffle sound, and a weak one plays the quick riffle.
		/// </summary>
		protected override void NegationEffect(bool strong)
		{
			base.NegationEffect(strong);
			if (strong)
			{
				this.PlayRiffleSound();
				return;
			}
			this.PlayQuickRiffleSound();
		}

		/// <summary>
		/// Skipped while hovering or when no dust object is assigned. Otherwise the dust is toggled
		/// to restart it.
		/// </summary>
		public override void PlayLandOnBoardEffects()
		{
			if (!this.hovering && this.dustParticles != null)
			{
				this.dustParticles.SetActive(false);
				this.dustParticles.SetActive(true);
			}
		}

		/// <summary>
		/// Clones the death particle template, so it stays available for later sacrifices and for
		/// PlayDeathParticles. The clone is parented to this card, copies the template's world
		/// position, rotation and local scale, and is destroyed after 6 seconds.
		/// </summary>
		public override void PlaySacrificeParticles()
		{
			GameObject particlesClone = UnityEngine.Object.Instantiate<GameObject>(this.deathParticles);
			particlesClone.SetActive(true);
			particlesClone.transform.SetParent(base.transform);
			particlesClone.transform.position = this.deathParticles.transform.position;
			particlesClone.transform.localScale = this.deathParticles.transform.localScale;
			particlesClone.transform.rotation = this.deathParticles.transform.rotation;
			UnityEngine.Object.Destroy(particlesClone, 6f);
		}

		public override void PlayJumpAnimation()
		{
			this.Anim.Play("jump", 0, 0f);
		}

		public override void PlayTransformAnimation()
		{
			this.Anim.SetTrigger("flip");
		}

		public override void PlayAttackInAirAnimation()
		{
			this.Anim.SetTrigger("attack_inair");
			this.PlayQuickRiffleSound();
		}

		public override void PlayHitAnimation()
		{
			if (!this.deathAnimationStarted)
			{
				AudioController.Instance.PlaySound3D("card_attack_damage", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
				this.Anim.SetTrigger("take_hit");
				this.FlashDamageMarks();
			}
		}

		/// <summary>
		/// Hides the fish-hook marker and, when the stats layer is a PaperRenderStatsLayer, makes
		/// it non-bendable. The cast yields null for any other layer type. Setting
		/// deathAnimationStarted makes later hover and hit calls do nothing.
		/// </summary>
		public override void PlayDeathAnimation(bool playSound = true)
		{
			if (this.fishHookMarker != null)
			{
				this.fishHookMarker.gameObject.SetActive(false);
			}
			PaperRenderStatsLayer renderStatsLayer = base.GetComponentInChildren<RenderStatsLayer>() as PaperRenderStatsLayer;
			if (renderStatsLayer != null)
			{
				renderStatsLayer.SetBendable(false);
			}
			if (playSound)
			{
				AudioController.Instance.PlaySound3D("card_death", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), new AudioParams.Repetition(0.05f, ""), null, null, false);
			}
			this.deathAnimationStarted = true;
			this.Anim.SetBool("dying", true);
			this.Anim.Play("death", 0, 0f);
			this.PlayDeathParticles();
		}

		/// <summary>
		/// Waits 0.6 seconds before the flip and 0.15 seconds after it, so a caller yielding on
		/// this resumes after 0.75 seconds.
		/// </summary>
		public override System.Collections.IEnumerator FlipInAir()
		{
			yield return new WaitForSeconds(0.6f);
			this.Anim.Play("card_flip_inair");
			yield return new WaitForSeconds(0.15f);
			yield break;
		}

		/// <summary>
		/// The slot difference is negated for opponent slots so that left and right are mirrored
		/// for the other side. A player card in slot 1 attacking slot 2 gives +1 and _right. An
		/// opponent card making the same move gives -1 and _left. Attacking the same index adds no
		/// suffix.
		/// </summary>
		protected override void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot)
		{
			int direction = (targetSlot.Index - this.PlayableCard.Slot.Index) * (this.PlayableCard.Slot.IsPlayerSlot ? 1 : -1);
			string directionSuffix = "";
			if (direction < 0)
			{
				directionSuffix = "_left";
			}
			else if (direction > 0)
			{
				directionSuffix = "_right";
			}
			this.Anim.SetTrigger((attackPlayer ? "attack_player" : "attack_creature") + directionSuffix);
			this.PlayQuickRiffleSound();
		}

		protected override void OnAttackImpactKeyframe(bool attackPlayer)
		{
			string soundId = attackPlayer ? "card_attack_directly" : "card_attack_creature";
			AudioController.Instance.PlaySound3D(soundId, MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
		}

		/// <summary>
		/// Restarts the damage particles, then keeps the marks' RGB while snapping alpha to 1 over
		/// 0.01 seconds and fading it to 0 over 0.15 seconds after a 0.275-second delay.
		/// </summary>
		private void FlashDamageMarks()
		{
			this.damageParticles.Play();
			Color fadedColor = new Color(this.damageMarks.material.color.r, this.damageMarks.material.color.g, this.damageMarks.material.color.b, 0f);
			Color flashColor = new Color(this.damageMarks.material.color.r, this.damageMarks.material.color.g, this.damageMarks.material.color.b, 1f);
			Pixelplacement.Tween.ShaderColor(this.damageMarks.material, "_Color", flashColor, 0.01f, 0f, null, Pixelplacement.Tween.LoopType.None, null, null, true);
			Pixelplacement.Tween.ShaderColor(this.damageMarks.material, "_Color", fadedColor, 0.15f, 0.275f, null, Pixelplacement.Tween.LoopType.None, null, null, true);
		}

		/// <summary>
		/// Unparents the death particles so they outlive the card, resets their scale to one,
		/// activates them and passes them to Destroy with a 6-second delay.
		/// </summary>
		private void PlayDeathParticles()
		{
			if (this.deathParticles != null)
			{
				this.deathParticles.transform.parent = null;
				this.deathParticles.transform.localScale = Vector3.one;
				this.deathParticles.gameObject.SetActive(true);
				UnityEngine.Object.Destroy(this.deathParticles, 6f);
			}
		}

		[SerializeField]
		private ParticleSystem damageParticles;

		[SerializeField]
		private GameObject deathParticles;

		[SerializeField]
		private Renderer damageMarks;

		[SerializeField]
		private GameObject dustParticles;

		[SerializeField]
		private GameObject bloodCostParticles;

		[SerializeField]
		private Renderer fishHookMarker;

		private bool hovering;

		private bool shaking;

		private bool deathAnimationStarted;

		/// <summary>
		/// Static, so it is shared by every paper card and advanced by each call that starts
		/// shaking.
		/// </summary>
		private static float shakeOffset;
	}
}
