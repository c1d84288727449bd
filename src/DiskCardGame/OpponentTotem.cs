using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The totem an opponent sets on the table. It never reacts to the player's draws; its
    /// effects (glow, particles) show while it empowers the opponent's cards.
    /// </summary>
    public class OpponentTotem : Totem
    {
        public void SetEffectsActive(bool active)
        {
            foreach (GameObject effect in this.effects)
            {
                if (effect != null)
                {
                    effect.SetActive(active);
                }
            }
        }

        [SerializeField]
        private List<GameObject> effects = new List<GameObject>();
    }
}
