/*
 * Drives a card's animator through named states and bool parameters, and times attacks so callers
 * can act at the moment of impact. PlayAttackAnimation stores the callback and starts AttackTimer;
 * whichever comes first, the clip's OnAttackImpact event or the timer, delivers the callback, and
 * the awaitingImpact flag turns the later one into a no-op. DoingAttackAnimation stays true until
 * the timer's recovery wait ends, so callers can wait on it. Many effect hooks are empty here for
 * subclasses to fill in, and the Animator and Card lookups are cached after the first find.
 */
using System;
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Plays a card's animations and effects. The base drives the card's animator by state name and
    /// times the attack impact itself, in case the clip sends no impact event; subclasses give the
    /// look of paper, disk, pixel and other cards.
    /// </summary>
    public abstract class CardAnimationController : ManagedBehaviour
    {
        /// <summary>
        /// Seconds from the start of an attack to its impact, and from the impact to its end.
        /// </summary>
        private const float ATTACK_IMPACT_TIME = 0.2f;

        /// <summary>
        /// With both waits at 0.2 s, DoingAttackAnimation turns false 0.4 s after the attack
        /// starts, even when the clip's impact event came earlier.
        /// </summary>
        private const float ATTACK_RECOVER_TIME = 0.2f;

        /// <summary>
        /// Set by PlayAttackAnimation and cleared by AttackTimer, or cleared at once when the
        /// component is inactive.
        /// </summary>
        public bool DoingAttackAnimation { get; private set; }

        public bool FaceDown { get; private set; }

        /// <summary>
        /// Cached after the first find. When no Animator is found, every Play and SetBool call
        /// below does nothing.
        /// </summary>
        protected virtual Animator Anim
        {
            get
            {
                if (this.anim == null)
                {
                    this.anim = base.GetComponentInChildren<Animator>();
                }
                return this.anim;
            }
        }

        protected Card Card
        {
            get
            {
                if (this.card == null)
                {
                    // The lookup searches parents, so the controller can sit on a child object of
                    // the card.
                    this.card = base.GetComponentInParent<Card>();
                }
                return this.card;
            }
        }

        protected PlayableCard PlayableCard
        {
            get
            {
                // Null when the card is not a PlayableCard.
                return this.Card as PlayableCard;
            }
        }

        public void Play(string stateName, float normalizedTime = 0f)
        {
            if (this.Anim != null)
            {
                // Always layer 0. A normalizedTime of 1 starts the state at its end, skipping the
                // motion.
                this.Anim.Play(stateName, 0, normalizedTime);
            }
        }

        /// <summary>
        /// impactCallback runs once, when the blow lands: on the clip's impact event, or after
        /// ATTACK_IMPACT_TIME if no event has come by then.
        /// </summary>
        public void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot, Action impactCallback)
        {
            // The fields are set before the clip starts, so an impact event in the same frame
            // finds the callback ready.
            this.attackPlayer = attackPlayer;
            this.impactCallback = impactCallback;
            this.awaitingImpact = true;
            this.DoingAttackAnimation = true;
            this.PlayAttackAnimation(attackPlayer, targetSlot);
            // A coroutine cannot be started on an inactive behaviour, so in that case the impact
            // is delivered and the attack ends right away.
            if (base.isActiveAndEnabled)
            {
                base.StartCoroutine(this.AttackTimer());
            }
            else
            {
                this.OnAttackImpact();
                this.DoingAttackAnimation = false;
            }
        }

        public void LightNegationEffect()
        {
            this.NegationEffect(false);
        }

        public void StrongNegationEffect()
        {
            this.NegationEffect(true);
        }

        public void SetFaceDown(bool faceDown, bool immediate = false)
        {
            // FaceDown is stored before the flip plays, so it already reports the new side during
            // the animation.
            this.FaceDown = faceDown;
            this.PlayFaceDownAnimation(faceDown, immediate);
        }

        public void SetSacrificeHoverMarkerShown(bool shown)
        {
            if (this.sacrificeHoverMarker != null)
            {
                this.sacrificeHoverMarker.SetActive(shown);
            }
        }

        public void DeactivateSacrificeHoverMarker()
        {
            this.SetSacrificeHoverMarkerShown(false);
        }

        public virtual void SetMarkedForSacrifice(bool marked)
        {
            if (this.sacrificeMarker != null)
            {
                this.sacrificeMarker.SetActive(marked);
            }
        }

        public virtual void NonsacrificableAttemptSacrifice()
        {
            // The default response to an attempt to sacrifice a card that cannot be sacrificed is
            // the strong shake.
            this.StrongNegationEffect();
        }

        public virtual void PlayHitAnimation()
        {
            this.Play("take_hit", 0f);
        }

        public virtual void PlayDeathAnimation(bool playSound = true)
        {
            this.Play("death", 0f);
        }

        public virtual void PlayPermaDeathAnimation(bool playSound = true)
        {
            // Perma and queued deaths look like a normal death unless a subclass overrides them.
            this.PlayDeathAnimation(playSound);
        }

        public virtual void PlayQueuedDeathAnimation(bool playSound = true)
        {
            this.PlayDeathAnimation(playSound);
        }

        public virtual void PlayTransformAnimation()
        {
            this.Play("transform", 0f);
        }

        public virtual void PlayJumpAnimation()
        {
            this.Play("jump", 0f);
        }

        public virtual void PlayAttackInAirAnimation()
        {
            this.Play("attack_inair", 0f);
        }

        public virtual IEnumerator FlipInAir()
        {
            this.Play("card_flip_inair", 0f);
            // The wait is a fixed half second, whatever the clip's real length.
            yield return new WaitForSeconds(0.5f);
        }

        public virtual void FakeFlipFacedown(bool immediate = false)
        {
        }

        public virtual void PlayLandOnBoardEffects()
        {
        }

        public virtual void PlaySacrificeParticles()
        {
        }

        public virtual void PlaySacrificeSound()
        {
        }

        public virtual void PlayRiffleSound()
        {
        }

        public virtual void PlayQuickRiffleSound()
        {
        }

        public virtual void SetHovering(bool hovering)
        {
            if (this.Anim != null)
            {
                // The hovering, shaking and selected bools must exist as parameters on the
                // animator for these calls to have any effect.
                this.Anim.SetBool("hovering", hovering);
            }
        }

        public virtual void SetShaking(bool shaking)
        {
            if (this.Anim != null)
            {
                this.Anim.SetBool("shaking", shaking);
            }
        }

        public virtual void SetSelectedToPlay(bool selectedToPlay)
        {
            if (this.Anim != null)
            {
                this.Anim.SetBool("selected", selectedToPlay);
            }
        }

        /// <summary>
        /// Opponent cards show their face turned half a circle.
        /// </summary>
        public virtual void SetCardRendererFlipped(bool flipped)
        {
            if (this.cardRenderer != null)
            {
                // Only z is set and it is absolute: flipped gives 180 and unflipped gives 0, so
                // repeated calls do not stack, and x and y are kept.
                Vector3 angles = this.cardRenderer.transform.localEulerAngles;
                this.cardRenderer.transform.localEulerAngles = new Vector3(angles.x, angles.y, flipped ? 180f : 0f);
            }
        }

        public virtual void SetShielded(bool shielded)
        {
        }

        public virtual void SetOverclocked(bool overclocked)
        {
        }

        public virtual void SetExplosive(bool explosive)
        {
        }

        public virtual void ShowLatchAbility()
        {
        }

        public virtual IEnumerator ClearLatchAbility()
        {
            yield break;
        }

        /// <summary>
        /// The card slides along destinationOffset over tweenLength.
        /// </summary>
        public virtual void ExitBoard(float tweenLength, Vector3 destinationOffset)
        {
            // Falls back to this object's transform when no Card is found among the parents.
            Transform cardTransform = (this.Card != null) ? this.Card.transform : base.transform;
            // Moves in world space by destinationOffset, unlike Card.EnterBoard, which works in
            // local position.
            Tween.Position(cardTransform, cardTransform.position + destinationOffset, tweenLength, 0f, Tween.EaseIn);
            this.PlayQuickRiffleSound();
        }

        protected virtual void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot)
        {
            // The base picks the clip only by whether the player is the target.
            this.Play(attackPlayer ? "attack_player" : "attack_creature", 0f);
        }

        protected virtual void OnAttackImpactKeyframe(bool attackPlayer)
        {
        }

        protected virtual void NegationEffect(bool strong)
        {
            this.Play(strong ? "shake" : "light_shake", 0f);
        }

        protected virtual void PlayFaceDownAnimation(bool faceDown, bool immediate)
        {
            // An immediate call starts the clip at its end, so the card shows the new side with no
            // visible flip.
            this.Play(faceDown ? "flip_facedown" : "flip_faceup", immediate ? 1f : 0f);
        }

        /// <summary>
        /// Animation event at the impact frame of an attack clip. Only the first call of an attack
        /// counts.
        /// </summary>
        protected void OnAttackImpact()
        {
            // Only the first call after PlayAttackAnimation acts; a second impact event in the
            // same clip, or the timer after the event, does nothing.
            if (this.awaitingImpact)
            {
                this.awaitingImpact = false;
                this.OnAttackImpactKeyframe(this.attackPlayer);
                // The callback is taken and cleared before it runs, so a new attack started from
                // inside the callback keeps its own callback.
                Action callback = this.impactCallback;
                this.impactCallback = null;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private IEnumerator AttackTimer()
        {
            // The impact here is a no-op when the clip's event already came; the recovery wait
            // still runs before the flag clears.
            yield return new WaitForSeconds(ATTACK_IMPACT_TIME);
            this.OnAttackImpact();
            yield return new WaitForSeconds(ATTACK_RECOVER_TIME);
            this.DoingAttackAnimation = false;
        }

        /// <summary>
        /// Rotated by SetCardRendererFlipped; if it is left unset, flipping does nothing.
        /// </summary>
        [SerializeField]
        protected Renderer cardRenderer;

        [SerializeField]
        private Animator anim;

        /// <summary>
        /// Either marker may be left unset; the calls that show or hide it then do nothing.
        /// </summary>
        [Header("Sacrifice")]
        [SerializeField]
        private GameObject sacrificeMarker;

        [SerializeField]
        private GameObject sacrificeHoverMarker;

        private Card card;

        /// <summary>
        /// These three fields hold the current attack. Starting another attack before the impact
        /// replaces the stored callback, so the earlier one never runs.
        /// </summary>
        private bool attackPlayer;

        private bool awaitingImpact;

        private Action impactCallback;
    }
}
