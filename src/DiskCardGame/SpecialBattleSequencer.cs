/*
 * Base class for per-battle scripts, giving two scale flags, a TurnNumber shortcut to TurnManager
 * and virtual coroutine hooks for each battle phase. Every hook defaults to doing nothing or
 * returning null, so subclasses override only the phases they need. LearnCardSequence is the one
 * shared behaviour: it lifts a card above the board, shows a message and puts the card back.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class SpecialBattleSequencer : NonCardTriggerReceiver
    {
        public virtual bool ShowScalesOnStart
        {
            get
            {
                return true;
            }
        }

        public virtual bool PreventDamageAddedToScales
        {
            get
            {
                return false;
            }
        }

        protected int TurnNumber
        {
            get
            {
                return TurnManager.Instance.TurnNumber;
            }
        }

        /// <summary>
        /// Locks the view for the whole sequence, first switching to the board view with a 0.1 s
        /// pause if needed. The card is tweened 0.5 units above SlotCenterPosition while the
        /// message waits for input. Afterwards, a card with a slot is reassigned to it, and a card
        /// without one is tweened back to its saved position. The view is unlocked only after the
        /// card is put back.
        /// </summary>
        protected IEnumerator LearnCardSequence(PlayableCard card, string message)
        {
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;

            if (Singleton<ViewManager>.Instance.CurrentView != View.Board)
            {
                Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
                yield return new WaitForSeconds(0.1f);
            }

            Vector3 originalPosition = card.transform.position;
            Tween.Position(card.transform, BoardManager.Instance.SlotCenterPosition + Vector3.up * 0.5f, 0.1f, 0f);

            yield return TextDisplayer.Instance.ShowUntilInput(message);

            if (card.Slot != null)
            {
                yield return BoardManager.Instance.AssignCardToSlot(card, card.Slot, 0.1f, null, true);
            }
            else
            {
                Tween.Position(card.transform, originalPosition, 0.1f, 0f);
            }

            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            yield break;
        }

        /// <summary>
        /// Returns null here; a subclass may build its own EncounterData from nodeData.
        /// </summary>
        public virtual EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
        {
            return null;
        }

        /// <summary>
        /// Null here; an override returns the exact cards for the opening hand.
        /// </summary>
        public virtual List<CardInfo> GetFixedOpeningHand()
        {
            return null;
        }

        public virtual IEnumerator PreBoardSetup()
        {
            yield break;
        }

        public virtual IEnumerator PreDeckSetup()
        {
            yield break;
        }

        public virtual IEnumerator PreHandDraw()
        {
            yield break;
        }

        public virtual IEnumerator PreCleanUp()
        {
            yield break;
        }

        public virtual IEnumerator GameEnd(bool playerWon)
        {
            yield break;
        }

        public virtual IEnumerator PlayerUpkeep()
        {
            yield break;
        }

        public virtual IEnumerator PlayerPostDraw()
        {
            yield break;
        }

        public virtual IEnumerator CardSelectedFromHand(PlayableCard card)
        {
            yield break;
        }

        public virtual IEnumerator OpponentUpkeep()
        {
            yield break;
        }

        public virtual IEnumerator PlayerCombatStart()
        {
            yield break;
        }

        public virtual IEnumerator PlayerCombatPostAttacks()
        {
            yield break;
        }

        public virtual IEnumerator PlayerCombatEnd()
        {
            yield break;
        }

        public virtual IEnumerator OpponentCombatStart()
        {
            yield break;
        }

        public virtual IEnumerator OpponentCombatEnd()
        {
            yield break;
        }

        public virtual IEnumerator OpponentLifeLost()
        {
            yield break;
        }

        public virtual IEnumerator DamageAddedToScale(int amount, bool playerIsAttacker)
        {
            yield break;
        }
    }
}
