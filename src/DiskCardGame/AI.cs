using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using WpfPermutations;

namespace DiskCardGame
{
    /// <summary>
    /// Default opponent. It tries every ordering of the given slots, scores each one by simulation
    /// and returns a best-scoring ordering. The i-th returned slot is meant for the i-th card.
    /// </summary>
    public class AI
    {
        public virtual List<CardSlot> SelectSlotsForCards(List<CardInfo> cardInfos, CardSlot[] slots)
        {
            List<List<CardSlot>> slotPermutations = new List<List<CardSlot>>();
            List<int> placementScores = new List<int>();
            int bestPlacementIndex = 0;

            // Cost grows factorially with the slot count. For example, 4 slots give 24 orderings,
            // and each runs a full board simulation.
            Permutations.ForAllPermutation(slots, slotsPermutation =>
            {
                slotPermutations.Add(new List<CardSlot>(slotsPermutation));

                int score = EvaluateCardPlacements(cardInfos, slotsPermutation);
                placementScores.Add(score);

                // Ties move the best index to the later ordering. The loop below then gathers
                // every ordering with the best score anyway.
                if (score >= placementScores[bestPlacementIndex])
                    bestPlacementIndex = placementScores.Count - 1;

                return false;   // continue evaluating
            });

            // Now that we know the best score, gather all placements that match, so we can select one at random
            List<List<CardSlot>> bestPlacements = new List<List<CardSlot>>();
            for (int i = 0; i < placementScores.Count; i++)
            {
                if (placementScores[i] == placementScores[bestPlacementIndex])
                    bestPlacements.Add(slotPermutations[i]);
            }

            // The seed is the save seed plus the turn number, so replaying a turn gives the same
            // tie-break while different turns can differ.
            return bestPlacements[SeededRandom.Range(0, bestPlacements.Count, SaveManager.SaveFile.GetCurrentRandomSeed() + Singleton<TurnManager>.Instance.TurnNumber)];
        }

        /// <summary>
        /// Scores one ordering on a copy of the live board. A higher score favours the opponent.
        /// </summary>
        private int EvaluateCardPlacements(List<CardInfo> cardInfos, CardSlot[] slots)
        {
            if (slots.Length == 0)
                return 0;

            BoardState state = BoardState.GenerateFromCurrentBoard();

            // Advance the simulated board forward 1 turn, so that we account for cards we already have placed
            BoardStateSimulator.AdvanceStateByTurns(state, 1, null);

            List<BoardState.CardState> cardsToPlace = new List<BoardState.CardState>();
            // Cards or slots beyond the shorter of the two lists are ignored.
            for (int i = 0; i < Mathf.Min(slots.Length, cardInfos.Count); i++)
            {
                // The index is clamped to the last simulated opponent slot so it never runs past
                // the list.
                BoardState.SlotState slot = state.opponentSlots[Mathf.Min(slots[i].Index, state.opponentSlots.Count - 1)];
                // If the slot is already occupied, this card is left out of the simulation.
                if (slot.card == null)
                {
                    slot.card = new BoardState.CardState(cardInfos[i], cardInfos[i].Attack, cardInfos[i].Health, null, null, slot);
                    cardsToPlace.Add(slot.card);
                }
            }

            // Now place those cards on the state, and advance forward trying to resolve them
            BoardStateSimulator.AdvanceStateByTurns(state, 1, cardsToPlace);

            return BoardStateEvaluator.EvaluateBoardState(state);
        }
    }

    // Angler wants the cards to end up in the lowest indices possible
    public class GBCAnglerAI : AI
    {
        public override List<CardSlot> SelectSlotsForCards(List<CardInfo> cards, CardSlot[] slots)
        {
            // If we have a salmon in our hand, dump it as high up the board as possible
            if (cards.Exists(x => x.name == "Salmon"))
                return new List<CardSlot>(slots);

            return base.SelectSlotsForCards(cards, slots);
        }
    }

    // P03 wants the cards ordered from left to right
    public class GBCP03AI : AI
    {
        public override List<CardSlot> SelectSlotsForCards(List<CardInfo> cardInfos, CardSlot[] slots)
        {
            List<CardSlot> orderedSlots = new List<CardSlot>(slots);
            // Sorts by ascending Index, so the first card goes to the lowest-index slot.
            orderedSlots.Sort((a, b) => a.Index - b.Index);
            return orderedSlots;
        }
    }

    // The Mycologist tends to create a mirror image of the opponent's mushrooms from last turn,
    // but in an optimal action evaluation, it never ends up doing that - because it doesn't evaluate _that_ far
    // So I simply allow it to attempt to only use the outer slots when in the opposing queue
    public class MycologistAI : AI
    {
        public override List<CardSlot> SelectSlotsForCards(List<CardInfo> cardInfos, CardSlot[] slots)
        {
            // If only one slot is given, both entries are that same slot.
            CardSlot[] availableslots = new CardSlot[] { slots[0], slots[slots.Length - 1] };
            return base.SelectSlotsForCards(cardInfos, availableslots);
        }
    }
}
