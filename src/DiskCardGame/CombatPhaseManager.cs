using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Runs one side's attacks. Attackers strike in slot order; a hit on a card damages it, and
    /// any damage beyond what kills it goes to the opponent card queued behind. Hits that pass
    /// the opposing slot add up and are put on the scales once all attacks are done.
    /// </summary>
    public class CombatPhaseManager : ManagedBehaviour
    {
        /// <summary>
        /// Direct damage dealt by the combat phase now running or last run.
        /// </summary>
        public int DamageDealtThisPhase { get; private set; }

        public IEnumerator DoCombatPhase(bool playerIsAttacker, SpecialBattleSequencer specialSequencer)
        {
            this.DamageDealtThisPhase = 0;
            List<CardSlot> attackingSlots = Singleton<BoardManager>.Instance.GetSlots(playerIsAttacker);
            attackingSlots.RemoveAll((CardSlot x) => x.Card == null || x.Card.FaceDown || x.Card.Attack <= 0);
            if (specialSequencer != null)
            {
                yield return playerIsAttacker ? specialSequencer.PlayerCombatStart() : specialSequencer.OpponentCombatStart();
            }
            if (attackingSlots.Count > 0)
            {
                yield return this.VisualizeStartOfAttacks();
                foreach (CardSlot slot in attackingSlots)
                {
                    // Cards that died or left earlier in the phase, or lost their attack, skip
                    // their turn.
                    if (slot.Card != null && !slot.Card.Dead && !slot.Card.FaceDown && slot.Card.Attack > 0)
                    {
                        yield return this.SlotAttackSequence(slot);
                    }
                }
            }
            if (specialSequencer != null && playerIsAttacker)
            {
                yield return specialSequencer.PlayerCombatPostAttacks();
            }
            if (this.DamageDealtThisPhase > 0)
            {
                yield return this.DealDamageToScales(playerIsAttacker, specialSequencer);
            }
            if (specialSequencer != null)
            {
                yield return playerIsAttacker ? specialSequencer.PlayerCombatEnd() : specialSequencer.OpponentCombatEnd();
            }
        }

        /// <summary>
        /// Called once before the first attack of a phase with attackers.
        /// </summary>
        protected virtual IEnumerator VisualizeStartOfAttacks()
        {
            yield break;
        }

        /// <summary>
        /// Plays the attack at the opposing side and waits for the hit to land.
        /// </summary>
        protected virtual IEnumerator VisualizeCardAttackingDirectly(CardSlot attackingSlot, CardSlot targetSlot, int damage)
        {
            bool impact = false;
            PlayableCard attacker = attackingSlot.Card;
            attacker.Anim.PlayAttackAnimation(true, targetSlot, delegate
            {
                impact = true;
            });
            yield return new WaitUntil(() => impact || attacker == null);
        }

        /// <summary>
        /// Damage beyond what tipped the scales all the way; shown only for the player's attacks.
        /// </summary>
        protected virtual IEnumerator VisualizeExcessLethalDamage(int excessDamage, SpecialBattleSequencer specialSequencer)
        {
            yield break;
        }

        protected virtual IEnumerator PreOverkillDamage(PlayableCard queuedCard)
        {
            yield break;
        }

        protected virtual IEnumerator PostOverkillDamage(PlayableCard queuedCard)
        {
            yield break;
        }

        /// <summary>
        /// The excess of a killing blow by a player card goes on to the opponent card queued
        /// behind the slot.
        /// </summary>
        protected virtual IEnumerator DealOverkillDamage(int damage, CardSlot attackingSlot, CardSlot opposingSlot)
        {
            if (attackingSlot.IsPlayerSlot && Singleton<TurnManager>.Instance != null && Singleton<TurnManager>.Instance.Opponent != null)
            {
                PlayableCard queuedCard = Singleton<TurnManager>.Instance.Opponent.Queue.Find((PlayableCard x) => x.QueuedSlot == opposingSlot);
                if (queuedCard != null)
                {
                    yield return this.PreOverkillDamage(queuedCard);
                    yield return queuedCard.TakeDamage(damage, attackingSlot.Card);
                    yield return this.PostOverkillDamage(queuedCard);
                }
            }
        }

        protected virtual IEnumerator ShowCardBlocked(PlayableCard card)
        {
            card.Anim.StrongNegationEffect();
            yield return new WaitForSeconds(0.25f);
        }

        protected virtual void VisualizeStartSniperAbility(CardSlot sniperSlot)
        {
        }

        protected virtual void VisualizeAimSniperAbility(CardSlot sniperSlot, CardSlot targetSlot)
        {
        }

        protected virtual void VisualizeConfirmSniperAbility(CardSlot targetSlot)
        {
        }

        protected virtual void VisualizeClearSniperAbility()
        {
        }

        /// <summary>
        /// One card strikes each of its targets in turn, then its AttackEnded trigger runs. It
        /// stops early if it dies or leaves its slot, for example to a Sharp target.
        /// </summary>
        private IEnumerator SlotAttackSequence(CardSlot slot)
        {
            PlayableCard attacker = slot.Card;
            List<CardSlot> opposingSlots = attacker.GetOpposingSlots();
            bool sniper = attacker.HasAbility(Ability.Sniper);
            if (sniper)
            {
                List<CardSlot> chosenSlots = new List<CardSlot>();
                yield return this.ChooseSniperTargets(slot, opposingSlots.Count, chosenSlots);
                opposingSlots = chosenSlots;
            }
            foreach (CardSlot opposingSlot in opposingSlots)
            {
                if (attacker == null || attacker.Dead || slot.Card != attacker)
                {
                    break;
                }
                yield return this.SlotAttackSlot(slot, opposingSlot);
            }
            if (sniper)
            {
                this.VisualizeClearSniperAbility();
            }
            if (attacker != null && !attacker.Dead)
            {
                attacker.AttackedThisTurn = true;
                if (attacker.TriggerHandler.RespondsToTrigger(Trigger.AttackEnded, new object[0]))
                {
                    yield return attacker.TriggerHandler.OnTrigger(Trigger.AttackEnded, new object[0]);
                }
            }
        }

        /// <summary>
        /// A blocked attack does nothing. An attack past the slot counts as direct damage; an
        /// attack on a card damages it and carries any overkill to the queue.
        /// </summary>
        private IEnumerator SlotAttackSlot(CardSlot attackingSlot, CardSlot opposingSlot)
        {
            PlayableCard attacker = attackingSlot.Card;
            yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.SlotTargetedForAttack, false, new object[]
            {
                opposingSlot,
                attacker
            });
            if (attacker == null || attacker.Dead || attackingSlot.Card != attacker)
            {
                yield break;
            }
            int damage = attacker.Attack;
            if (attacker.AttackIsBlocked(opposingSlot))
            {
                ProgressionData.SetAbilityLearned(Ability.PreventAttack);
                yield return this.ShowCardBlocked(attacker);
            }
            else if (attacker.CanAttackDirectly(opposingSlot))
            {
                this.DamageDealtThisPhase += damage;
                yield return this.VisualizeCardAttackingDirectly(attackingSlot, opposingSlot, damage);
                if (attacker.TriggerHandler.RespondsToTrigger(Trigger.DealDamageDirectly, new object[] { damage }))
                {
                    yield return attacker.TriggerHandler.OnTrigger(Trigger.DealDamageDirectly, new object[] { damage });
                }
            }
            else
            {
                PlayableCard target = opposingSlot.Card;
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.CardGettingAttacked, false, new object[]
                {
                    target
                });
                if (attacker.Dead || attackingSlot.Card != attacker || target == null || target.Dead || opposingSlot.Card != target)
                {
                    yield break;
                }
                bool impact = false;
                attacker.Anim.PlayAttackAnimation(attacker.IsFlyingAttackingReach(), opposingSlot, delegate
                {
                    impact = true;
                });
                yield return new WaitUntil(() => impact || attacker == null);
                int overkill = target.HasShield() ? 0 : (damage - target.Health);
                yield return target.TakeDamage(damage, attacker);
                if (overkill > 0 && target.Dead)
                {
                    yield return this.DealOverkillDamage(overkill, attackingSlot, opposingSlot);
                }
            }
        }

        /// <summary>
        /// The player picks each target among the opposing slots. The opponent aims at an empty
        /// slot when it has one, else at the weakest card.
        /// </summary>
        private IEnumerator ChooseSniperTargets(CardSlot sniperSlot, int numTargets, List<CardSlot> chosenSlots)
        {
            this.VisualizeStartSniperAbility(sniperSlot);
            List<CardSlot> targets = Singleton<BoardManager>.Instance.GetSlots(!sniperSlot.IsPlayerSlot);
            for (int i = 0; i < numTargets; i++)
            {
                CardSlot target = null;
                if (sniperSlot.IsPlayerSlot)
                {
                    yield return Singleton<BoardManager>.Instance.ChooseTarget(targets, targets, delegate(CardSlot s)
                    {
                        target = s;
                    }, null, delegate(CardSlot s)
                    {
                        this.VisualizeAimSniperAbility(sniperSlot, s);
                    }, null, CursorType.Point);
                }
                else
                {
                    target = targets.Find((CardSlot x) => x.Card == null);
                    if (target == null)
                    {
                        target = targets[0];
                        foreach (CardSlot slot in targets)
                        {
                            if (slot.Card.Health < target.Card.Health)
                            {
                                target = slot;
                            }
                        }
                    }
                    this.VisualizeAimSniperAbility(sniperSlot, target);
                    yield return new WaitForSeconds(0.25f);
                }
                this.VisualizeConfirmSniperAbility(target);
                chosenSlots.Add(target);
            }
        }

        /// <summary>
        /// Weights go on the defender's side, one per point, unless the battle keeps damage off
        /// the scales. Of a player's hit past the winning balance, only the part needed to win is
        /// weighed and the rest is shown as excess.
        /// </summary>
        private IEnumerator DealDamageToScales(bool playerIsAttacker, SpecialBattleSequencer specialSequencer)
        {
            int damage = this.DamageDealtThisPhase;
            bool preventDamage = specialSequencer != null && specialSequencer.PreventDamageAddedToScales;
            int excessDamage = 0;
            if (!preventDamage)
            {
                if (playerIsAttacker)
                {
                    excessDamage = Mathf.Max(0, damage - Singleton<LifeManager>.Instance.DamageUntilPlayerWin);
                }
                int weighedDamage = damage - excessDamage;
                if (weighedDamage > 0)
                {
                    yield return Singleton<LifeManager>.Instance.ShowDamageSequence(weighedDamage, weighedDamage, !playerIsAttacker, 0.125f, null, 0f);
                }
            }
            if (specialSequencer != null)
            {
                yield return specialSequencer.DamageAddedToScale(damage, playerIsAttacker);
            }
            if (excessDamage > 0)
            {
                yield return this.VisualizeExcessLethalDamage(excessDamage, specialSequencer);
            }
        }
    }
}
