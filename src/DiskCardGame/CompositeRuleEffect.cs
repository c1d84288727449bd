using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame.CompositeRules
{
    /// <summary>
    /// What a table rule does when its trigger fires. The rule editor offers AllEffects in order.
    /// </summary>
    public abstract class CompositeRuleEffect
    {
        public static List<CompositeRuleEffect> AllEffects
        {
            get
            {
                return new List<CompositeRuleEffect>
                {
                    new MakeNewRuleEffect()
                };
            }
        }

        /// <summary>
        /// Shown in the lower half of the rule's painting.
        /// </summary>
        public abstract string Description { get; }

        public abstract Color Color { get; }

        public virtual bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// card is the card the trigger concerns, or null when it has none.
        /// </summary>
        public abstract IEnumerator Execute(PlayableCard card);
    }
}
