/*
 * Plays a walking-up-or-down-stairs animation around the room change. PreFadeSequence shows the
 * masks, snaps the player to the start marker, and starts a tween toward the end marker in
 * moveDirection. The fade overlaps the tween, which is stopped in PostFadeSequence after the
 * player has been moved to the exit marker. If the exit direction differs from the direction
 * walked, movement stays off until that direction's buttons are released.
 */
using System.Collections;
using UnityEngine;
using DiskCardGame;
using Pixelplacement;
using Sirenix.OdinInspector;

namespace GBC
{
    public class StaircaseVolume : RoomTransitionVolume
    {
        [Header("Staircase")]
        [SerializeField]
        private float tweenDuration = 1F;

        /// <summary>
        /// A facing for the animator, separate from the controller's velocity vector of the same
        /// name.
        /// </summary>
        [SerializeField]
        private LookDirection moveDirection = LookDirection.East;

        [SerializeField]
        private LookDirection exitDirection = LookDirection.East;

        [SerializeField]
        private GameObject masksParent;

        [SerializeField]
        private Transform tweenStartMarker;

        [SerializeField]
        private Transform tweenEndMarker;

        protected override IEnumerator PreFadeSequence()
        {
            if (masksParent != null)
            {
                masksParent.SetActive(true);
            }

            Singleton<PlayerMovementController>.Instance.SetCollisionEnabled(false);
            Singleton<PlayerMovementController>.Instance.Stop();
            // Stop just turned the walk animation off, so it is turned back on here.
            Singleton<PlayerMovementController>.Instance.Anim.SetWalking(true);
            Tween.Position(Singleton<PlayerMovementController>.Instance.transform, tweenStartMarker.position, 0.1F, 0F);
            yield return new WaitForSeconds(0.1F);

            Singleton<PlayerMovementController>.Instance.Anim.SetWalking(true);
            Singleton<PlayerMovementController>.Instance.Anim.WalkSpeed = 6F;
            Singleton<PlayerMovementController>.Instance.enabled = false;
            Singleton<PlayerMovementController>.Instance.Anim.SetDirection(moveDirection);
            Tween.Position(Singleton<PlayerMovementController>.Instance.transform, tweenEndMarker.position, tweenDuration, 0F);
            // Waits only 35% of the tween (0.35 s for a 1 s tween) so the base class's fade-out
            // starts while the player is still walking.
            yield return new WaitForSeconds(tweenDuration * 0.35F);
        }

        protected override IEnumerator PostFadeSequence()
        {
            Singleton<PlayerMovementController>.Instance.Anim.SetDirection(exitDirection);

            if (masksParent != null)
            {
                masksParent.SetActive(false);
            }
            
            // Stops the position tween on the player's transform so it cannot pull the player away
            // from the exit marker after the room change.
            Tween.Stop(Singleton<PlayerMovementController>.Instance.transform.GetInstanceID());
            Singleton<PlayerMovementController>.Instance.SetCollisionEnabled(true);
            
            // Otherwise a direction still held from the stairs would move the player at once after
            // arrival.
            if (exitDirection != moveDirection)
            {
                yield return Singleton<PlayerMovementController>.Instance.DisableUntilInputUp(moveDirection);
            }
        }
    }
}
