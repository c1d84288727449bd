/*
 * Plays moves forward on a BoardState copy, changing its cards, health and damage totals in place.
 * AdvanceStateByTurns first lets newly placed opponent cards take Sentry hits, then runs each turn
 * as an opponent attack phase followed by a player attack phase. Each strike goes through
 * GetTargets, mole redirection, blocking, flying and tail shedding before reaching
 * DealDamageToCard. That method handles death shields, deathtouch and Sharp recoil, and through
 * KillCardInSlot it handles explosions that can chain into further damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class BoardStateSimulator
    {
        /// <summary>
        /// Reused buffer that GetTargets returns. Its contents are replaced on the next call, so a
        /// caller must finish with one target list before asking for another.
        /// </summary>
        private static List<BoardState.SlotState> cardTargets = new List<BoardState.SlotState>();

        // Currently does not account for:
        //  - SquirrelStrike
        //  - Cell passive (only cares about the queue for conduits)
        //  - Cells can go in the queue, Conduits could still affect them
        public static void AdvanceStateByTurns(BoardState state, int numTurns, List<BoardState.CardState> newCardsFromQueue)
        {
            // Handle cards just placed in the state, before combat
            if (newCardsFromQueue != null)
                SimulateQueueCardsResolving(state, newCardsFromQueue);

            // Each turn the opponent side attacks first, then the player side; with numTurns of 0
            // only the queue resolution runs.
            for (int i = 0; i < numTurns; i++)
            {
                // N vs. S
                SimulateCombatPhase(state, false);

                // S vs. N
                SimulateCombatPhase(state, true);
            }
        }

        /// <summary>
        /// Attackers act in slot order. Each reads its attack once before hitting its targets, so
        /// buffs lost partway through a strike don't lower it. Cards with attack 0 or less never
        /// attack.
        /// </summary>
        public static void SimulateCombatPhase(BoardState board, bool playerIsAttacker)
        {
            var attackingSlots = playerIsAttacker ? board.playerSlots : board.opponentSlots;
            var defendingSlots = playerIsAttacker ? board.opponentSlots : board.playerSlots;

            foreach (var attackingSlot in attackingSlots)
            {
                if (attackingSlot.card == null)
                    continue;

                int attack = attackingSlot.card.GetAttack(board);
                if (attack <= 0)
                    continue;

                // Get targets for the card
                List<BoardState.SlotState> targets = GetTargets(board, attackingSlot);

                for (int i = 0; i < targets.Count; i++)
                {
                    // May have been killed by Sharp Quill
                    if (attackingSlot.card == null)
                        break;

                    BoardState.SlotState targetSlot = targets[i];

                    // An empty target pulls in the first WhackAMole card on the defending side, in
                    // slot order, unless the attacker flies and the mole lacks Reach. The mole
                    // leaves its own slot empty.
                    if (targetSlot.card == null)
                    {
                        // Using Mole
                        var relevantMole = defendingSlots.Find(x =>
                            x.card != null
                            && x.card.HasAbility(Ability.WhackAMole)
                            && (!attackingSlot.card.HasAbility(Ability.Flying) || x.card.HasAbility(Ability.Reach))
                        );
                        if (relevantMole != null)
                        {
                            BoardState.CardState card = relevantMole.card;
                            relevantMole.card = null;
                            targetSlot.card = card;
                        }
                    }

                    // CardIsBlocked looks at the card opposite the attacker, not at this target.
                    // So while a PreventAttack card stands opposite, every occupied target of a
                    // multi-target strike is skipped.
                    if (targetSlot.card != null && CardIsBlocked(attackingSlot))
                    {
                        // Can't be blocked if you can't attack
                        continue;
                    }

                    // A flyer can only hit a target that has Reach. Otherwise, and on an empty
                    // slot, the hit goes to the defender's damage total.
                    if (targetSlot.card != null && (!attackingSlot.card.HasAbility(Ability.Flying) || targetSlot.card.HasAbility(Ability.Reach)))
                    {
                        // Shed tail
                        if (targetSlot.card.HasAbility(Ability.TailOnHit) && (targetSlot.card.status == null || !targetSlot.card.status.lostTail))
                        {
                            // Swap the lizard with an empty space behind the target
                            var spaces = board.GetAdjacentSlots(targetSlot);
                            // Only empty neighbours of the hit slot can take the lizard. The last
                            // one in the list is used, which is the higher index when both are
                            // free.
                            spaces.RemoveAll(x => x.card != null);
                            if (spaces.Count > 0)
                            {
                                // Move the lizard and set the "lost tail" status
                                var toSpace = spaces[spaces.Count - 1];
                                var lizard = targetSlot.card;

                                lizard.SetSlot(toSpace);
                                toSpace.card = lizard;

                                if (lizard.status != null)
                                    lizard.status.lostTail = true;

                                // Add a new DefaultTail to the spot it was at
                                CardInfo defaultTail = CardLoader.GetCardByName("DefaultTail");
                                var tail = new BoardState.CardState(defaultTail, defaultTail.Attack, defaultTail.Health, null, null, targetSlot);
                                targetSlot.card = tail;

                                // The tail takes the hit card's place and this hit deals no
                                // damage. If no neighbour is empty, the lizard falls through and
                                // takes damage normally.
                                continue;
                            }
                        }

                        DealDamageToCard(board, targetSlot, attackingSlot, attack);
                    }
                    else
                    {
                        // Attack Direct
                        if (playerIsAttacker)
                            board.opponentDamage += attack;
                        else
                            board.playerDamage += attack;
                    }
                }
            }
        }

        /// <summary>
        /// Each new card takes 1 damage from a Sentry card facing it, with the Sentry's slot passed
        /// as the attacker. So a Sharp new card hurts the Sentry back, and a Deathtouch Sentry
        /// kills the new card outright. A card not found on the opponent side is skipped.
        /// </summary>
        private static void SimulateQueueCardsResolving(BoardState board, List<BoardState.CardState> newCardsFromQueue)
        {
            foreach (var card in newCardsFromQueue)
            {
                var queueSlot = board.opponentSlots.Find(x => x.card == card);
                if (queueSlot == null)
                    continue;

                if (queueSlot.opposingSlot.card != null && queueSlot.opposingSlot.card.HasAbility(Ability.Sentry))
                    DealDamageToCard(board, queueSlot, queueSlot.opposingSlot, 1);
            }
        }

        /// <summary>
        /// Damage to a card that is already dead is ignored. An intact DeathShield absorbs the
        /// whole hit and stops here, so Sharp does not fire either. Otherwise health drops, and the
        /// card dies at 0 or below or whenever the attacker has Deathtouch. Example: 3 damage into
        /// a 2/2 Sharp card kills it, then deals 3 back to the attacker.
        /// </summary>
        private static void DealDamageToCard(BoardState board, BoardState.SlotState targetSlot, BoardState.SlotState attackerSlot, int damage)
        {
            // Explosions pass a null attacker slot, so their damage never triggers Deathtouch or
            // Sharp.
            BoardState.CardState attacker = (attackerSlot != null) ? attackerSlot.card : null;
            BoardState.CardState target = targetSlot.card;

            if (target.Dead)
                return;

            // Deal damage, considering death shield and attack on death
            if (target.info.HasAbility(Ability.DeathShield) && (target.status == null || !target.status.lostShield))
            {
                if (target.status != null)
                    target.status.lostShield = true;

                return;
            }
            else
                target.health -= damage;

            if (target.health <= 0 || (attacker != null && attacker.HasAbility(Ability.Deathtouch)))
                KillCardInSlot(board, target, targetSlot);

            // Attack sharp back
            if (target.HasAbility(Ability.Sharp) && attacker != null && !attacker.Dead)
            {
                // Recoil equals the damage the target received. Deathtouch on the target kills the
                // attacker whatever its remaining health.
                attacker.health -= damage;

                if (attacker.health <= 0 || target.HasAbility(Ability.Deathtouch))
                    KillCardInSlot(board, attacker, attackerSlot);
            }
        }

        /// <summary>
        /// An explosive card deals 10 to each occupied neighbour and to the card opposite before
        /// its own slot is cleared. Those hits go through DealDamageToCard, so they can kill and
        /// explode further cards in turn.
        /// </summary>
        private static void KillCardInSlot(BoardState board, BoardState.CardState card, BoardState.SlotState slot)
        {
            // Detonator...
            if (CardIsExplosive(board, card, slot))
            {
                var adjacentSlots = board.GetAdjacentSlots(slot);
                foreach (var adjacentSlot in adjacentSlots)
                {
                    if (adjacentSlot.card != null)
                        DealDamageToCard(board, adjacentSlot, null, 10);
                }

                if (slot.opposingSlot.card != null)
                    DealDamageToCard(board, slot.opposingSlot, null, 10);
            }

            // Reset the slot
            slot.card = null;
        }

        /// <summary>
        /// A card explodes if it has ExplodeOnDeath itself, or if it is a Gem and any card on its
        /// own side, including itself, has ExplodeGems.
        /// </summary>
        private static bool CardIsExplosive(BoardState board, BoardState.CardState card, BoardState.SlotState slot)
        {
            // Check for any explosive
            if (card.HasAbility(Ability.ExplodeOnDeath))
                return true;

            // Check for a gem, and a card on the same side that explodes gems
            if (card.info.HasTrait(Trait.Gem))
            {
                var cardIsPlayer = board.playerSlots.Contains(slot);
                var sameSideSlots = cardIsPlayer ? board.playerSlots : board.opponentSlots;

                if (sameSideSlots.Exists(x => x.card != null && x.card.HasAbility(Ability.ExplodeGems)))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sniper targets the first opposing slot, in order, whose card has positive attack, or
        /// slot 0 when there is none. SplitStrike hits the slots beside the opposing slot: one at
        /// an edge, two elsewhere. TriStrike hits those same slots and then the opposing slot last.
        /// Any other card hits only the opposing slot.
        /// </summary>
        private static List<BoardState.SlotState> GetTargets(BoardState board, BoardState.SlotState slot)
        {
            cardTargets.Clear();

            if (slot.card.HasAbility(Ability.Sniper))
            {
                var opponentSlots = board.playerSlots.Contains(slot) ? board.opponentSlots : board.playerSlots;
                var attackingCard = opponentSlots.Find(x => x.card != null && x.card.GetAttack(board) > 0);
                if (attackingCard == null)
                    cardTargets.Add(opponentSlots[0]);
                else
                    cardTargets.Add(attackingCard);
            }
            else if (slot.card.HasAbility(Ability.SplitStrike))
            {
                cardTargets.AddRange(board.GetAdjacentSlots(slot.opposingSlot));
            }
            else if (slot.card.HasAbility(Ability.TriStrike))
            {
                cardTargets.AddRange(board.GetAdjacentSlots(slot.opposingSlot));
                cardTargets.Add(slot.opposingSlot);
            }
            else
            {
                cardTargets.Add(slot.opposingSlot);
            }

            return cardTargets;
        }

        /// <summary>
        /// True when the card opposite has PreventAttack and the attacker can reach it, meaning the
        /// attacker does not fly or the blocker has Reach.
        /// </summary>
        private static bool CardIsBlocked(BoardState.SlotState slot)
        {
            return slot.opposingSlot.card != null
                    && slot.opposingSlot.card.info.HasAbility(Ability.PreventAttack)
                    && (!slot.card.HasAbility(Ability.Flying) || slot.opposingSlot.card.HasAbility(Ability.Reach));
        }
    }
}
