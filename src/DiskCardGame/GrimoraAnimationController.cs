using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The undead host across the table. Besides the head animations she can offer her hand and
    /// wait for the player to take it.
    /// </summary>
    public class GrimoraAnimationController : OpponentAnimationController
    {
        /// <summary>
        /// The 'as' cast yields null when the shared opponent controller is of another type.
        /// </summary>
        public static new GrimoraAnimationController Instance
        {
            get
            {
                return Singleton<OpponentAnimationController>.Instance as GrimoraAnimationController;
            }
        }

        /// <summary>
        /// Waits until the player clicks the offered hand.
        /// </summary>
        public IEnumerator WaitForHandshake()
        {
            bool shook = false;
            this.hand.SetEnabled(true);
            this.hand.CursorSelectEnded = delegate(MainInputInteractable i)
            {
                shook = true;
            };
            yield return new WaitUntil(() => shook);
            this.hand.CursorSelectEnded = null;
            this.hand.SetEnabled(false);
        }

        [Header("Grimora")]
        [SerializeField]
        private MainInputInteractable hand;
    }
}
