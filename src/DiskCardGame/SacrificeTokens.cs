/*
 * Shows, flips and hides a serialized list of sacrifice tokens. ShowTokens reveals the first
 * numTokens one at a time, 0.1 s apart. SetTokensFlipped marks the first numFlipped of the active
 * tokens as satisfied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class SacrificeTokens : ManagedBehaviour
    {
        /// <summary>
        /// numTokens must not exceed tokens.Count, or the index throws.
        /// </summary>
        public IEnumerator ShowTokens(int numTokens)
        {
            int i = 0;
            while (i < numTokens)
            {
                this.tokens[i].Show();
                yield return new WaitForSeconds(0.1f);
                int shownIndex = i;
                i = shownIndex + 1;
            }
            yield break;
        }

        public void SetTokensFlipped(int numFlipped)
        {
            for (int i = 0; i < this.tokens.Count; i++)
            {
                // Inactive tokens are skipped, so only tokens already shown are marked satisfied
                // or unsatisfied.
                if (this.tokens[i].gameObject.activeSelf)
                {
                    this.tokens[i].SetSatisfied(i < numFlipped);
                }
            }
        }

        public void HideTokens()
        {
            for (int i = 0; i < this.tokens.Count; i++)
            {
                this.tokens[i].Hide();
            }
        }

        [SerializeField]
        private List<SacrificeToken> tokens = new List<SacrificeToken>();
    }
}
