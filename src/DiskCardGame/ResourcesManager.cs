/*
 * Holds the player's bones, energy, maximum energy and owned gems. Public coroutines change a
 * value first, then yield to a protected virtual Show hook that is empty here, so subclasses
 * supply the visuals. Maximum energy is capped at MAX_ENERGY (6), current energy at the maximum,
 * and spending floors at 0. Gems sit in a list that keeps duplicates, so several sources of one
 * gem count separately. The add and lose hooks fire only for the first copy or the last removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class ResourcesManager : Singleton<ResourcesManager>
    {
        /// <summary>
        /// Protected setters: only this class and subclasses change the totals, and callers go
        /// through the coroutines below.
        /// </summary>
        public int PlayerBones
        {
            get;
            protected set;
        }

        public int PlayerMaxEnergy
        {
            get;
            protected set;
        }

        public int PlayerEnergy
        {
            get;
            protected set;
        }

        public bool EnergyAtMax
        {
            get
            {
                // True once the maximum reaches the cap of 6; current energy is not considered.
                return this.PlayerMaxEnergy >= MAX_ENERGY;
            }
        }

        /// <summary>
        /// Empty battle start and end hooks that subclasses override.
        /// </summary>
        public virtual IEnumerator Setup()
        {
            yield break;
        }

        public virtual IEnumerator CleanUp()
        {
            yield break;
        }

        public IEnumerator AddBones(int amount, CardSlot slot = null)
        {
            // Changed before the hook runs, so ShowAddBones sees the new total; no clamping is
            // applied.
            this.PlayerBones += amount;
            yield return this.ShowAddBones(amount, slot);
            yield break;
        }

        public IEnumerator SpendBones(int amount)
        {
            this.PlayerBones -= amount;
            yield return this.ShowSpendBones(amount);
            yield break;
        }

        protected virtual IEnumerator ShowAddBones(int amount, CardSlot slot)
        {
            yield break;
        }

        protected virtual IEnumerator ShowSpendBones(int amount)
        {
            yield break;
        }

        public IEnumerator RefreshEnergy()
        {
            // Adds the gap to the maximum. With max 4 and energy 1 this adds 3; AddEnergy then
            // caps the result.
            yield return this.AddEnergy(this.PlayerMaxEnergy - this.PlayerEnergy);
            yield break;
        }

        public IEnumerator AddMaxEnergy(int amount)
        {
            // Max 5 plus 3 gives min(8, 6) = 6, and the hook receives 1. At max 6 nothing changes
            // and no hook runs.
            int maxEnergy = Mathf.Min(this.PlayerMaxEnergy + amount, MAX_ENERGY);
            int energyAdded = maxEnergy - this.PlayerMaxEnergy;
            if (this.PlayerMaxEnergy != maxEnergy)
            {
                this.PlayerMaxEnergy = maxEnergy;
                yield return this.ShowAddMaxEnergy(energyAdded);
            }
            yield break;
        }

        public IEnumerator AddEnergy(int amount)
        {
            // Capped by the player's current maximum, not by MAX_ENERGY; the hook gets the actual
            // gain and is skipped when energy is unchanged.
            int energy = Mathf.Min(this.PlayerEnergy + amount, this.PlayerMaxEnergy);
            int energyAdded = energy - this.PlayerEnergy;
            if (this.PlayerEnergy != energy)
            {
                this.PlayerEnergy = energy;
                yield return this.ShowAddEnergy(energyAdded);
            }
            yield break;
        }

        public IEnumerator SpendEnergy(int amount)
        {
            // The flag cancels exactly one call: that spend is skipped entirely, with no hook, and
            // the flag is cleared.
            if (!this.preventNextEnergyLoss)
            {
                // Floors at zero. With 2 energy, spending 5 leaves 0 and reports 2 lost; the hook
                // runs even when 0 is lost.
                int energy = Mathf.Max(this.PlayerEnergy - amount, 0);
                int energyLost = this.PlayerEnergy - energy;
                this.PlayerEnergy = energy;
                yield return this.ShowSpendEnergy(energyLost);
            }
            else
            {
                this.preventNextEnergyLoss = false;
            }
            yield break;
        }

        public void PreventNextEnergyLoss()
        {
            // Repeated calls before a spend still cancel only one SpendEnergy, because the flag is
            // a bool.
            this.preventNextEnergyLoss = true;
        }

        protected virtual IEnumerator ShowAddMaxEnergy(int amount)
        {
            yield break;
        }

        protected virtual IEnumerator ShowAddEnergy(int amount)
        {
            yield break;
        }

        protected virtual IEnumerator ShowSpendEnergy(int amount)
        {
            yield break;
        }

        public bool HasGem(GemType gem)
        {
            return this.gems.Contains(gem);
        }

        public IEnumerator AddGem(GemType gem)
        {
            // Duplicates are kept. A second Blue source adds another entry but plays no animation,
            // since hadGem is true.
            bool hadGem = this.gems.Contains(gem);
            this.gems.Add(gem);
            if (!hadGem)
            {
                yield return this.ShowAddGem(gem);
            }
            yield break;
        }

        public IEnumerator LoseGem(GemType gem)
        {
            // List.Remove drops one occurrence, so the lose hook runs only once no copy of that
            // gem remains.
            this.gems.Remove(gem);
            if (!this.gems.Contains(gem))
            {
                yield return this.ShowLoseGem(gem);
            }
            yield break;
        }

        public void ForceGemsUpdate()
        {
            // Rebuilds the list from the board: every living card contributes one entry per
            // GainGem component.
            this.gems.Clear();
            foreach (CardSlot cardSlot in Singleton<BoardManager>.Instance.GetSlots(true))
            {
                if (cardSlot.Card != null && !cardSlot.Card.Dead)
                {
                    foreach (GainGem gainGem in cardSlot.Card.GetComponents<GainGem>())
                    {
                        this.gems.Add(gainGem.Gem);
                    }
                    // Each GainGemTriple component adds one Green, one Orange and one Blue entry.
                    GainGemTriple[] gemTriples = cardSlot.Card.GetComponents<GainGemTriple>();
                    for (int j = 0; j < gemTriples.Length; j++)
                    {
                        this.gems.Add(GemType.Green);
                        this.gems.Add(GemType.Orange);
                        this.gems.Add(GemType.Blue);
                    }
                }
            }
            // Syncs all three gem types' visuals without animation through SetGemOnImmediate.
            for (int k = 0; k < 3; k++)
            {
                this.SetGemOnImmediate((GemType)k, this.gems.Contains((GemType)k));
            }
        }

        protected virtual IEnumerator ShowAddGem(GemType gem)
        {
            yield break;
        }

        protected virtual IEnumerator ShowLoseGem(GemType gem)
        {
            yield break;
        }

        protected virtual void SetGemOnImmediate(GemType gem, bool on)
        {
        }

        public const int MAX_ENERGY = 6;

        /// <summary>
        /// One-shot flag read and cleared by SpendEnergy.
        /// </summary>
        private bool preventNextEnergyLoss;

        /// <summary>
        /// Protected so subclasses can read ownership directly; may hold several copies of one
        /// GemType.
        /// </summary>
        protected List<GemType> gems = new List<GemType>();
    }
}
