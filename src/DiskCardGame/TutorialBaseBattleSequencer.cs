using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Base for the scripted tutorial battles, with the reminders they share.
    /// </summary>
    public abstract class TutorialBaseBattleSequencer : SpecialBattleSequencer
    {
        /// <summary>
        /// When the selected card costs more blood than the player's creatures can give, says so
        /// once per battle.
        /// </summary>
        protected IEnumerator SacrificesReminder(PlayableCard card)
        {
            if (!this.sacrificesReminderShown && card.Info.BloodCost > Singleton<BoardManager>.Instance.AvailableSacrificeValue)
            {
                this.sacrificesReminderShown = true;
                yield return new WaitForSeconds(0.2f);
                yield return Singleton<TextDisplayer>.Instance.ShowThenClear(string.Format(Localization.Translate("That creature costs {0} blood. You have too few creatures to sacrifice."), card.Info.BloodCost.ToString()), 3f, 0.2f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
            }
            yield break;
        }

        private bool sacrificesReminderShown;
    }
}
