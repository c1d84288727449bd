using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The damage scales: weights on the player's side and on the opponent's. The base counts the
    /// weights and hides or shows the scales; subclasses drop, draw and tilt them.
    /// </summary>
    public abstract class Scales : ManagedBehaviour
    {
        /// <summary>
        /// Every weight stands for damage / numWeights points on the damaged side.
        /// </summary>
        public virtual IEnumerator AddDamage(int damage, int numWeights, bool toPlayer, GameObject alternatePrefab)
        {
            if (toPlayer)
            {
                this.playerWeight += damage;
            }
            else
            {
                this.opponentWeight += damage;
            }
            yield break;
        }

        public virtual IEnumerator ClearDamage()
        {
            this.playerWeight = 0;
            this.opponentWeight = 0;
            yield break;
        }

        public virtual IEnumerator MoveOnBoard()
        {
            this.SetHidden(false);
            yield break;
        }

        public virtual IEnumerator MoveOffBoard()
        {
            this.SetHidden(true);
            yield break;
        }

        public virtual void SetNumWeightsImmediate(int playerWeight, int opponentWeight)
        {
            this.playerWeight = playerWeight;
            this.opponentWeight = opponentWeight;
        }

        public void SetHidden(bool hidden)
        {
            base.gameObject.SetActive(!hidden);
        }

        protected int playerWeight;

        protected int opponentWeight;
    }
}
