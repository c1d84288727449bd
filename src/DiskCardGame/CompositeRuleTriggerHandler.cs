/*
 * Holds the rules the player has confirmed and runs them when game triggers fire. Each trigger
 * override checks whether any rule uses that trigger. ExecuteRulesWithTrigger then walks the rules
 * in the order they were added and runs each matching rule whose effect can execute, shaking its
 * painting first. A counter, reset at each player upkeep, caps executions; reaching the cap
 * cancels the newest rule and pauses rule execution until the global trigger stack is empty.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame.CompositeRules;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class CompositeRuleTriggerHandler : NonCardTriggerReceiver
    {
        public int NumRules => this.rules.Count;
        /// <summary>
        /// Returns the list itself, so callers see later additions and removals.
        /// </summary>
        public List<CompositeBattleRule> Rules => this.rules;

        private List<CompositeBattleRule> rules = new List<CompositeBattleRule>();

        private int triggersThisTurn = 0;
        private bool triggeringDisabled = false;
        /// <summary>
        /// The 30th counted execution runs the loop breaker instead, so at most 29 rule effects run
        /// between resets.
        /// </summary>
        private const int MAX_TRIGGERS_PER_TURN = 30;

        public void AddRule(CompositeBattleRule rule)
        {
            rules.Add(rule);
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            return playerUpkeep;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            // The counter resets here at every player upkeep.
            // It also resets when a loop is broken.
            triggersThisTurn = 0;
            yield return this.ExecuteRulesWithTrigger(Trigger.Upkeep);
        }

        public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
        {
            // Only cards the player plays count; opponent cards never fire this trigger.
            return !otherCard.OpponentCard && rules.Exists(x => x.trigger == Trigger.OtherCardResolve);
        }

        public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
        {
            yield return this.ExecuteRulesWithTrigger(Trigger.OtherCardResolve, otherCard);
        }

        public override bool RespondsToCardGettingAttacked(PlayableCard source)
        {
            return rules.Exists(x => x.trigger == Trigger.CardGettingAttacked);
        }

        public override IEnumerator OnCardGettingAttacked(PlayableCard card)
        {
            yield return this.ExecuteRulesWithTrigger(Trigger.CardGettingAttacked, card);
        }

        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            return rules.Exists(x => x.trigger == Trigger.OtherCardDie);
        }

        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            // Unlike the resolve and attack triggers, no card is passed on to the effects here.
            yield return ExecuteRulesWithTrigger(Trigger.OtherCardDie);
        }

        private IEnumerator ExecuteRulesWithTrigger(Trigger t, PlayableCard card = null)
        {
            // Indexes the live list, so a removal by BreakInfiniteLoop during the walk is seen;
            // once triggering is disabled, the remaining iterations do nothing.
            for (int i = 0; i < rules.Count; i++)
            {
                if (!triggeringDisabled)
                {
                    var rule = rules[i];
                    // only execute a rule if its trigger matches, then check if the effect can even execute
                    if (rule.trigger == t && rule.effect.CanExecute())
                    {
                        // Counts before the cap check: with the counter at 29, the next match
                        // makes it 30 and breaks the loop instead of executing.
                        triggersThisTurn++;
                        if (triggersThisTurn >= MAX_TRIGGERS_PER_TURN)
                        {
                            yield return BreakInfiniteLoop();
                        }
                        else
                        {
                            AudioController.Instance.PlaySound2D("oil_painting_activated", MixerGroup.TableObjectsSFX, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
                            Tween.Shake(rule.painting, rule.painting.localPosition, new Vector2(.25f, .25f), 0.25f);
                            yield return new WaitForSeconds(0.5f);
                            yield return rule.effect.Execute(card);
                            yield return new WaitForSeconds(0.4f);
                            
                            // Each executed effect ends with the camera back on the default view.
                            Singleton<ViewManager>.Instance.SwitchToView(View.Default);
                        }
                    }
                }
            }
        }

        private IEnumerator BreakInfiniteLoop()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.P03Face);
            yield return new WaitForSeconds(0.1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("CanvasStopInfiniteLoop", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);

            // Marks the newest painting cancelled and removes the last-added rule, so the most
            // recent rule is the one dropped.
            Singleton<RulePaintingManager>.Instance.ShowMostRecentPaintingCancelled();
            triggersThisTurn = 0;
            rules.RemoveAt(rules.Count - 1);
            
            // Execution stays off until the global trigger stack drains, so responses already
            // queued by the loop finish without firing rules.
            this.triggeringDisabled = true;
            CustomCoroutine.WaitOnConditionThenExecute(
                () => Singleton<GlobalTriggerHandler>.Instance.StackSize == 0,
                () => this.triggeringDisabled = false);

            Singleton<ViewManager>.Instance.SwitchToView(View.Default);
            yield return new WaitForSeconds(0.25f);
        }
    }
}
