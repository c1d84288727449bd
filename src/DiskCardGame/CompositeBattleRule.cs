using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame.CompositeRules
{
    /// <summary>
    /// A table rule made on the canvas boss's screen: when its trigger fires, its effect runs.
    /// The arrows step through the triggers and effects, skipping any pair a rule already has.
    /// </summary>
    public class CompositeBattleRule
    {
        /// <summary>
        /// The triggers a rule can have, in arrow order.
        /// </summary>
        private static readonly Trigger[] TRIGGERS = new Trigger[]
        {
            Trigger.Upkeep,
            Trigger.OtherCardResolve,
            Trigger.CardGettingAttacked,
            Trigger.OtherCardDie
        };

        /// <summary>
        /// A rule needs both a trigger and an effect.
        /// </summary>
        public bool IsValid()
        {
            return this.trigger != Trigger.None && this.effect != null;
        }

        public void IncrementTrigger(List<CompositeBattleRule> existingRules)
        {
            this.StepTrigger(1, existingRules);
        }

        public void DecrementTrigger(List<CompositeBattleRule> existingRules)
        {
            this.StepTrigger(-1, existingRules);
        }

        public void IncrementEffect(List<CompositeBattleRule> existingRules)
        {
            this.StepEffect(1, existingRules);
        }

        public void DecrementEffect(List<CompositeBattleRule> existingRules)
        {
            this.StepEffect(-1, existingRules);
        }

        private void StepTrigger(int step, List<CompositeBattleRule> existingRules)
        {
            int index = System.Array.IndexOf(TRIGGERS, this.trigger);
            for (int i = 0; i < TRIGGERS.Length; i++)
            {
                index = this.NextIndex(index, step, TRIGGERS.Length);
                this.trigger = TRIGGERS[index];
                if (!this.DuplicatesRule(existingRules))
                {
                    break;
                }
            }
        }

        private void StepEffect(int step, List<CompositeBattleRule> existingRules)
        {
            List<CompositeRuleEffect> effects = CompositeRuleEffect.AllEffects;
            int index = (this.effect == null) ? -1 : effects.FindIndex((CompositeRuleEffect x) => x.GetType() == this.effect.GetType());
            for (int i = 0; i < effects.Count; i++)
            {
                index = this.NextIndex(index, step, effects.Count);
                this.effect = effects[index];
                if (!this.DuplicatesRule(existingRules))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// From no choice yet (-1), stepping forward gives the first entry and back the last.
        /// </summary>
        private int NextIndex(int index, int step, int count)
        {
            if (index < 0)
            {
                return (step > 0) ? 0 : (count - 1);
            }
            return (index + step + count) % count;
        }

        private bool DuplicatesRule(List<CompositeBattleRule> existingRules)
        {
            return existingRules != null && existingRules.Exists((CompositeBattleRule x) => x != this && x.trigger == this.trigger && x.effect != null && this.effect != null && x.effect.GetType() == this.effect.GetType());
        }

        public Trigger trigger = Trigger.None;

        public CompositeRuleEffect effect;

        /// <summary>
        /// The painting that stands for the rule on the table, set once it is spawned.
        /// </summary>
        public Transform painting;
    }
}
