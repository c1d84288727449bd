using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Base of abilities the player sets off by hand. An activation is paid in bones and energy
    /// before the effect; when it cannot be paid or is not allowed, the card only shakes.
    /// </summary>
    public abstract class ActivatedAbilityBehaviour : AbilityBehaviour
    {
        protected virtual int BonesCost
        {
            get
            {
                return 0;
            }
        }

        protected virtual int EnergyCost
        {
            get
            {
                return 0;
            }
        }

        public override bool RespondsToActivatedAbility(Ability ability)
        {
            return ability == this.Ability;
        }

        public override IEnumerator OnActivatedAbility()
        {
            if (this.CanAfford() && this.CanActivate())
            {
                if (this.EnergyCost > 0)
                {
                    yield return Singleton<ResourcesManager>.Instance.SpendEnergy(this.EnergyCost);
                }
                if (this.BonesCost > 0)
                {
                    yield return Singleton<ResourcesManager>.Instance.SpendBones(this.BonesCost);
                }
                yield return base.PreSuccessfulTriggerSequence();
                yield return this.Activate();
                yield return base.LearnAbility(0.1f);
            }
            else
            {
                base.Card.Anim.LightNegationEffect();
            }
        }

        protected virtual bool CanActivate()
        {
            return true;
        }

        protected abstract IEnumerator Activate();

        private bool CanAfford()
        {
            return Singleton<ResourcesManager>.Instance.PlayerBones >= this.BonesCost && Singleton<ResourcesManager>.Instance.PlayerEnergy >= this.EnergyCost;
        }
    }
}
