using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Sits on a card and runs triggers through every trigger receiver on it: the behaviours of its
    /// abilities, its special abilities, and any other receiver attached to the card. Each ability
    /// gets the behaviour class of the same name; passive abilities get none.
    /// </summary>
    public class CardTriggerHandler : ManagedBehaviour
    {
        /// <summary>
        /// True when any receiver on the card answers the trigger.
        /// </summary>
        public bool RespondsToTrigger(Trigger trigger, params object[] otherArgs)
        {
            foreach (TriggerReceiver receiver in this.GetReceivers())
            {
                if (GlobalTriggerHandler.ReceiverRespondsToTrigger(trigger, receiver, otherArgs))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Receivers run one after another, highest Priority first. Each is checked again just
        /// before it runs, since an earlier one may have changed the board.
        /// </summary>
        public IEnumerator OnTrigger(Trigger trigger, params object[] otherArgs)
        {
            foreach (TriggerReceiver receiver in this.GetReceivers())
            {
                if (receiver != null && GlobalTriggerHandler.ReceiverRespondsToTrigger(trigger, receiver, otherArgs))
                {
                    yield return Singleton<GlobalTriggerHandler>.Instance.TriggerSequence(trigger, receiver, otherArgs);
                }
            }
        }

        /// <summary>
        /// Makes the ability behaviours match the given lists. Behaviours of abilities no longer
        /// listed are removed, and missing ones are added.
        /// </summary>
        public void UpdateTriggeredAbilities(List<Ability> abilities, List<SpecialTriggeredAbility> specialAbilities)
        {
            List<Ability> changedAbilities = new List<Ability>(this.abilities);
            changedAbilities.AddRange(abilities);
            this.abilities = new List<Ability>(abilities);
            foreach (Ability ability in changedAbilities)
            {
                this.SyncBehaviours(ability.ToString(), this.DesiredBehaviourCount(ability), this.abilityBehaviours);
            }
            List<SpecialTriggeredAbility> changedSpecials = new List<SpecialTriggeredAbility>(this.specialAbilities);
            changedSpecials.AddRange(specialAbilities);
            this.specialAbilities = new List<SpecialTriggeredAbility>(specialAbilities);
            foreach (SpecialTriggeredAbility special in changedSpecials)
            {
                int count = this.specialAbilities.Contains(special) ? 1 : 0;
                this.SyncBehaviours(special.ToString(), count, this.specialBehaviours);
            }
        }

        public void AddAbility(Ability ability)
        {
            this.abilities.Add(ability);
            this.SyncBehaviours(ability.ToString(), this.DesiredBehaviourCount(ability), this.abilityBehaviours);
        }

        public void RemoveAbility(Ability ability)
        {
            this.abilities.Remove(ability);
            this.SyncBehaviours(ability.ToString(), this.DesiredBehaviourCount(ability), this.abilityBehaviours);
        }

        /// <summary>
        /// A behaviour that stays with the card whatever its abilities become.
        /// </summary>
        public void AddPermanentlyAttachedBehaviour<T>() where T : TriggerReceiver
        {
            base.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Stacking abilities get one behaviour per copy; the others get one in all.
        /// </summary>
        private int DesiredBehaviourCount(Ability ability)
        {
            int copies = this.abilities.FindAll((Ability x) => x == ability).Count;
            AbilityInfo info = AbilitiesUtil.GetInfo(ability);
            if (copies == 0 || (info != null && info.passive))
            {
                return 0;
            }
            if (info != null && info.canStack)
            {
                return copies;
            }
            return 1;
        }

        private void SyncBehaviours(string typeName, int count, List<TriggerReceiver> behaviours)
        {
            Type type = CustomType.GetType("DiskCardGame", typeName);
            if (type == null || !typeof(TriggerReceiver).IsAssignableFrom(type))
            {
                return;
            }
            behaviours.RemoveAll((TriggerReceiver x) => x == null);
            List<TriggerReceiver> current = behaviours.FindAll((TriggerReceiver x) => x.GetType() == type);
            for (int i = current.Count; i < count; i++)
            {
                behaviours.Add(base.gameObject.AddComponent(type) as TriggerReceiver);
            }
            for (int i = count; i < current.Count; i++)
            {
                behaviours.Remove(current[i]);
                this.removedReceivers.Add(current[i]);
                current[i].Destroy();
            }
        }

        /// <summary>
        /// Receivers removed this frame are still components until the engine destroys them, so
        /// they are skipped here. Non-card receivers run through the global handler instead.
        /// </summary>
        private List<TriggerReceiver> GetReceivers()
        {
            this.removedReceivers.RemoveAll((TriggerReceiver x) => x == null);
            List<TriggerReceiver> receivers = new List<TriggerReceiver>();
            foreach (TriggerReceiver receiver in base.GetComponents<TriggerReceiver>())
            {
                if (!(receiver is NonCardTriggerReceiver) && !this.removedReceivers.Contains(receiver))
                {
                    receivers.Add(receiver);
                }
            }
            List<TriggerReceiver> ordered = new List<TriggerReceiver>();
            foreach (TriggerReceiver receiver in receivers)
            {
                int insertAt = ordered.FindIndex((TriggerReceiver x) => x.Priority < receiver.Priority);
                if (insertAt < 0)
                {
                    ordered.Add(receiver);
                }
                else
                {
                    ordered.Insert(insertAt, receiver);
                }
            }
            return ordered;
        }

        private List<Ability> abilities = new List<Ability>();

        private List<SpecialTriggeredAbility> specialAbilities = new List<SpecialTriggeredAbility>();

        private List<TriggerReceiver> abilityBehaviours = new List<TriggerReceiver>();

        private List<TriggerReceiver> specialBehaviours = new List<TriggerReceiver>();

        private List<TriggerReceiver> removedReceivers = new List<TriggerReceiver>();
    }
}
