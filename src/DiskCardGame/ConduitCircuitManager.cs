using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Works out the conduit circuits on the board. A slot lies within a circuit when its row has
    /// a conduit card on each side of it; all those conduits then reach the slot.
    /// </summary>
    public class ConduitCircuitManager : Singleton<ConduitCircuitManager>
    {
        /// <summary>
        /// Circuits are rebuilt every frame and whenever a slot's card changes.
        /// </summary>
        public override void ManagedUpdate()
        {
            this.UpdateCircuits();
        }

        public void UpdateCircuits()
        {
            this.slotConduits.Clear();
            if (Singleton<BoardManager>.Instance == null)
            {
                return;
            }
            this.AddRowCircuits(Singleton<BoardManager>.Instance.PlayerSlotsCopy);
            this.AddRowCircuits(Singleton<BoardManager>.Instance.OpponentSlotsCopy);
        }

        /// <summary>
        /// The conduits on both sides of the slot, those on the left first;
        /// empty when the slot is not within a circuit.
        /// </summary>
        public List<PlayableCard> GetConduitsForSlot(CardSlot slot)
        {
            if (slot == null)
            {
                return new List<PlayableCard>();
            }
            if (!this.slotConduits.ContainsKey(slot))
            {
                this.UpdateCircuits();
            }
            List<PlayableCard> conduits;
            if (this.slotConduits.TryGetValue(slot, out conduits))
            {
                return conduits;
            }
            return new List<PlayableCard>();
        }

        public bool SlotIsWithinCircuit(CardSlot slot)
        {
            return this.GetConduitsForSlot(slot).Count > 0;
        }

        private void AddRowCircuits(List<CardSlot> row)
        {
            for (int i = 0; i < row.Count; i++)
            {
                List<PlayableCard> left = new List<PlayableCard>();
                List<PlayableCard> right = new List<PlayableCard>();
                for (int j = 0; j < row.Count; j++)
                {
                    PlayableCard card = row[j].Card;
                    if (j != i && card != null && card.HasConduitAbility())
                    {
                        (j < i ? left : right).Add(card);
                    }
                }
                List<PlayableCard> conduits = new List<PlayableCard>();
                if (left.Count > 0 && right.Count > 0)
                {
                    conduits.AddRange(left);
                    conduits.AddRange(right);
                }
                this.slotConduits[row[i]] = conduits;
            }
        }

        private Dictionary<CardSlot, List<PlayableCard>> slotConduits = new Dictionary<CardSlot, List<PlayableCard>>();
    }
}
