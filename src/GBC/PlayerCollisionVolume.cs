/*
 * Shows an interaction button while the player stands inside this trigger and faces one of the
 * allowed directions, and lets subclasses react when the player enters or presses that button.
 * Trigger callbacks set PlayerInVolume. Each ManagedUpdate turns that flag, the player's facing
 * and whether the movement controller is enabled into the button's visibility. A button click
 * reaches OnPlayerInput through the subscription made in Awake. Subclasses override the two
 * virtual hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace GBC
{
    public class PlayerCollisionVolume : ManagedBehaviour
    {
        /// <summary>
        /// Directions the player must face for the button to appear; if the list is empty the
        /// button never shows.
        /// </summary>
        [SerializeField]
        private List<LookDirection> allowedFacings = new List<LookDirection>();

        [SerializeField]
        private CollisionVolumeButton button;

        /// <summary>
        /// Lets subclasses get at the button without being able to reassign it.
        /// </summary>
        protected CollisionVolumeButton CollisionButton { get { return button; } }
        protected bool PlayerInVolume { get; private set; }

        protected virtual void OnPlayerCollision() { }
        protected virtual void OnPlayerInput() { }

        /// <summary>
        /// The click handler is OnPlayerInput, so a subclass override gets the clicks through
        /// virtual dispatch.
        /// </summary>
        private void Awake()
        {
            if (button != null)
            {
                button.SubscribeToClick(OnPlayerInput);
            }
        }

        /// <summary>
        /// The button is hidden at once; the next ManagedUpdate shows it again if all the
        /// conditions still hold.
        /// </summary>
        public void SetCollisionEnabled(bool collisionEnabled)
        {
            GetComponent<Collider2D>().enabled = collisionEnabled;

            if (button != null)
            {
                button.SetShown(false);
            }
        }

        /// <summary>
        /// While the collider is off, the flag is forced false so the button cannot stay visible.
        /// </summary>
        public sealed override void ManagedUpdate()
        {
            if (!GetComponent<Collider2D>().enabled)
            {
                PlayerInVolume = false;
            }

            if (button != null)
            {
                button.SetShown(PlayerInVolume && FacingCorrectDirection() &&
                    Singleton<PlayerMovementController>.Instance.enabled);
            }
        }

        private bool FacingCorrectDirection()
        {
            return allowedFacings.Contains(Singleton<PlayerMovementController>.Instance.Facing);
        }

        /// <summary>
        /// Only colliders carrying a PlayerMovementController count. Entry sets the flag before the
        /// hook runs, so the hook can already read PlayerInVolume as true.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.GetComponent<PlayerMovementController>())
            {
                PlayerInVolume = true;
                OnPlayerCollision();
            }
        }

        private void OnTriggerExit2D(Collider2D coll)
        {
            if (coll.GetComponent<PlayerMovementController>())
            {
                PlayerInVolume = false;
            }
        }
    }
}
