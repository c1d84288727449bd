using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Base of every card object: it holds the card's info and render info, draws the face through
    /// its stats layer and moves the card on and off the table. Playable and selectable cards add
    /// their own rules on top.
    /// </summary>
    public abstract class Card : MainInputInteractable
    {
        public CardInfo Info { get; private set; }

        public CardRenderInfo RenderInfo
        {
            get
            {
                return this.renderInfo;
            }
        }

        public CardAnimationController Anim
        {
            get
            {
                if (this.anim == null)
                {
                    this.anim = base.GetComponentInChildren<CardAnimationController>();
                }
                return this.anim;
            }
        }

        public RenderStatsLayer StatsLayer
        {
            get
            {
                if (this.statsLayer == null)
                {
                    this.statsLayer = base.GetComponentInChildren<RenderStatsLayer>();
                }
                return this.statsLayer;
            }
        }

        public CardAbilityIcons AbilityIcons
        {
            get
            {
                return base.GetComponentInChildren<CardAbilityIcons>();
            }
        }

        public bool FaceDown { get; private set; }

        /// <summary>
        /// Abilities are attached and appearance behaviours applied before the first render, so the
        /// face already shows them.
        /// </summary>
        public virtual void SetInfo(CardInfo info)
        {
            this.Info = info;
            this.RenderInfo.baseInfo = info;
            this.RenderInfo.attack = info.Attack;
            this.RenderInfo.health = info.Health;
            this.RenderInfo.energyCost = info.EnergyCost;
            this.AttachAbilities(info);
            this.ApplyAppearanceBehaviours(info.appearanceBehaviour);
            this.UpdateInteractableIcons();
            this.RenderCard();
        }

        /// <summary>
        /// Appearance behaviours get their last say before the stats layer draws the face.
        /// </summary>
        public void RenderCard()
        {
            if (this.Info == null)
            {
                return;
            }
            foreach (CardAppearanceBehaviour appearance in base.GetComponents<CardAppearanceBehaviour>())
            {
                appearance.OnPreRenderCard();
            }
            // The card's own icons lie over the drawn sigils, so the cursor finds the sigil there.
            if (this.AbilityIcons != null)
            {
                this.AbilityIcons.UpdateAbilityIcons(this.Info, this.RenderInfo.temporaryMods, this as PlayableCard, this is PlayableCard ? ((PlayableCard)this).Status.hiddenAbilities : null);
                this.UpdateInteractableIcons();
            }
            if (this.StatsLayer != null)
            {
                this.StatsLayer.RenderCard(this.RenderInfo);
            }
        }

        public void SetFaceDown(bool faceDown, bool immediate = false)
        {
            this.FaceDown = faceDown;
            if (this.Anim != null)
            {
                this.Anim.SetFaceDown(faceDown, immediate);
            }
        }

        /// <summary>
        /// Shows the given texture as the card back, then turns the card face up.
        /// </summary>
        public IEnumerator FlipCardbackTexture(Texture cardbackTexture)
        {
            if (this.StatsLayer != null)
            {
                this.StatsLayer.SetCardBackTexture(cardbackTexture);
            }
            yield return new WaitForSeconds(0.05f);
            this.SetFaceDown(false, false);
            yield return new WaitForSeconds(0.15f);
        }

        public virtual void SetCardbackSubmerged()
        {
            if (this.StatsLayer != null)
            {
                this.StatsLayer.SetCardBackTexture(ResourceBank.Get<Texture>("Art/Cards/card_back_submerge"));
            }
        }

        /// <summary>
        /// The card starts startOffset away from where it stands and slides into place.
        /// </summary>
        public void EnterBoard(float tweenLength, Vector3 startOffset)
        {
            Vector3 destination = base.transform.localPosition;
            base.transform.localPosition = destination + startOffset;
            Tween.LocalPosition(base.transform, destination, tweenLength, 0f, Tween.EaseOut);
            if (this.Anim != null)
            {
                this.Anim.PlayQuickRiffleSound();
            }
        }

        /// <summary>
        /// The card can no longer be clicked, leaves along destinationOffset and is destroyed once
        /// it is gone.
        /// </summary>
        public virtual void ExitBoard(float tweenLength, Vector3 destinationOffset)
        {
            this.SetEnabled(false);
            if (this.Anim != null)
            {
                this.Anim.ExitBoard(tweenLength, destinationOffset);
            }
            UnityEngine.Object.Destroy(base.gameObject, tweenLength + 0.25f);
        }

        /// <summary>
        /// Turns interaction on or off now; a later SetEnabled(true) turns it back on (the deck
        /// trial's reward cards rely on that).
        /// </summary>
        public void SetInteractionEnabled(bool enabled)
        {
            this.SetEnabled(enabled);
        }

        /// <summary>
        /// Sigil and stat icons open the rule book only once the rule book has been learned.
        /// </summary>
        public void UpdateInteractableIcons()
        {
            bool rulebookLearned = ProgressionData.LearnedMechanic(MechanicsConcept.Rulebook);
            foreach (AbilityIconInteractable abilityIcon in base.GetComponentsInChildren<AbilityIconInteractable>(true))
            {
                abilityIcon.SetEnabled(rulebookLearned && abilityIcon.AbilityAssigned);
            }
            foreach (CardStatIcons statIcons in base.GetComponentsInChildren<CardStatIcons>(true))
            {
                statIcons.SetInteractionEnabled(rulebookLearned);
            }
        }

        public virtual void AddPermanentBehaviour<T>() where T : TriggerReceiver
        {
            base.gameObject.AddComponent<T>();
        }

        protected virtual void AttachAbilities(CardInfo info)
        {
        }

        /// <summary>
        /// Each appearance is a behaviour class of the same name. Behaviours the new info no longer
        /// lists are reset and removed.
        /// </summary>
        protected virtual void ApplyAppearanceBehaviours(List<CardAppearanceBehaviour.Appearance> appearances)
        {
            List<Type> wantedTypes = new List<Type>();
            foreach (CardAppearanceBehaviour.Appearance appearance in appearances)
            {
                Type type = CustomType.GetType("DiskCardGame", appearance.ToString());
                if (type != null)
                {
                    wantedTypes.Add(type);
                }
            }
            foreach (CardAppearanceBehaviour existing in base.GetComponents<CardAppearanceBehaviour>())
            {
                if (!wantedTypes.Contains(existing.GetType()))
                {
                    existing.ResetAppearance();
                    UnityEngine.Object.Destroy(existing);
                }
            }
            foreach (Type type in wantedTypes)
            {
                CardAppearanceBehaviour behaviour = base.GetComponent(type) as CardAppearanceBehaviour;
                if (behaviour == null)
                {
                    behaviour = base.gameObject.AddComponent(type) as CardAppearanceBehaviour;
                }
                behaviour.ApplyAppearance();
            }
        }

        [SerializeField]
        private CardAnimationController anim;

        [SerializeField]
        private RenderStatsLayer statsLayer;

        private CardRenderInfo renderInfo = new CardRenderInfo();
    }
}
