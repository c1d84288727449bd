using System.Collections;
using UnityEngine;

namespace DiskCardGame.CompositeRules
{
    /// <summary>
    /// The effect that makes the player write one more rule.
    /// </summary>
    public class MakeNewRuleEffect : CompositeRuleEffect
    {
        public override string Description
        {
            get
            {
                return Localization.Translate("make a new rule");
            }
        }

        public override Color Color
        {
            get
            {
                return GameColors.Instance.nearWhite;
            }
        }

        /// <summary>
        /// Only possible in the canvas battle, whose sequencer runs the rule editor, and while the
        /// table has room for another rule painting.
        /// </summary>
        public override bool CanExecute()
        {
            return Singleton<TurnManager>.Instance != null && Singleton<TurnManager>.Instance.SpecialSequencer is CanvasBattleSequencer && !Singleton<RulePaintingManager>.Instance.CreatedMaxRules;
        }

        public override IEnumerator Execute(PlayableCard card)
        {
            yield return (Singleton<TurnManager>.Instance.SpecialSequencer as CanvasBattleSequencer).CreateRuleSequence();
        }
    }
}
