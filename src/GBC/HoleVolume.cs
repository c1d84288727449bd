/*
 * A room transition triggered by stepping into a hole. Before the fade, the player hops toward the
 * hole and tweens down into it. After the fade, they land with an optional drop animation, facing
 * exitFacing. Player collision is off from the start of PreFadeSequence until the end of
 * PostFadeSequence. When the destination is another hole, that hole's next collision is ignored
 * once, so the landing does not immediately trigger it.
 */
using System.Collections;
using UnityEngine;


using Pixelplacement;

using DiskCardGame;

namespace GBC
{
    public class HoleVolume : RoomTransitionVolume
    {
        [Header("Hole")]

        [SerializeField]
        private GameObject masksParent;

        [SerializeField]
        private Transform tweenStartMarker;

        [SerializeField]
        private Transform tweenEndMarker;

        [SerializeField]
        private float jumpDurationModifier = 1f;

        [SerializeField]
        private float pauseBeforeDrop;

        [SerializeField]
        private float waitAfterDropTime = 0.3f;

        [SerializeField]
        private bool jumpDirectlyToDropPoint;

        [SerializeField]
        private bool doDropAnimation = true;

        [SerializeField]
        private LookDirection exitFacing;

        [SerializeField]
        private HoleVolume landingOnHole;

        [SerializeField]
        private string fallSoundId;

        /// <summary>
        /// A one-shot flag: the next collision is consumed and clears it.
        /// </summary>
        public bool DisableUntilPlayerExit { private get; set; }

        protected override void OnPlayerCollision()
        {
            if (DisableUntilPlayerExit)
            {
                DisableUntilPlayerExit = false;
                return;
            }

            base.OnPlayerCollision();
        }

        protected override IEnumerator PreFadeSequence()
        {
            Singleton<PlayerMovementController>.Instance.SetCollisionEnabled(false);
            Singleton<PlayerMovementController>.Instance.Stop();
            Singleton<PlayerMovementController>.Instance.Anim.SetShadowActive(false);

            // jump to above hole
            float targetX = (Singleton<PlayerMovementController>.Instance.transform.position.x * 0.3f) + (tweenStartMarker.position.x * 0.7f);
            float targetY = Singleton<PlayerMovementController>.Instance.transform.position.y + 0.05f;
            Vector2 targetPosition = new Vector2(targetX, targetY);
            // targetX sits 70% of the way from the player to the start marker, so player x 0 and
            // marker x 1 give 0.7, and y rises 0.05. jumpDirectlyToDropPoint replaces both with
            // the marker's position.
            if (jumpDirectlyToDropPoint)
            {
                targetPosition = tweenStartMarker.position;
            }

            AudioController.Instance.PlaySound2D("shark_hook_pull", MixerGroup.GBCSFX, 0.25f);
            // The hop length scales with jumpDurationModifier: 0.15 s at the default 1.
            Tween.Position(Singleton<PlayerMovementController>.Instance.transform, targetPosition, 0.15f * jumpDurationModifier, 0f, Tween.EaseOut);

            // The hop tween is not awaited, so this wait is pauseBeforeDrop alone.
            yield return new WaitForSeconds(pauseBeforeDrop);

            if (masksParent != null)
            {
                masksParent.SetActive(true);
            }

            // schedule sound
            float fallTime = 0.15f * jumpDurationModifier;
            // The fall tween is delayed by fallTime, the same as the hop length, and the sound is
            // timed to match; with modifier 2, both begin 0.3 s after this point.
            CustomCoroutine.WaitThenExecute(fallTime, () =>
            {
                AudioController.Instance.PlaySound2D(fallSoundId);
            });

            // tween falling
            Tween.Position(Singleton<PlayerMovementController>.Instance.transform,
                tweenEndMarker.position, 0.2f, fallTime, Tween.EaseIn);

            // Counted from when the fall was scheduled, not from when it ends.
            yield return new WaitForSeconds(waitAfterDropTime);

            Singleton<PlayerMovementController>.Instance.Anim.SetShadowActive(true);
        }

        protected override IEnumerator PostFadeSequence()
        {
            if (masksParent != null)
            {
                masksParent.SetActive(false);
            }

            // Set after the fade, so the destination hole ignores the collision from the player
            // arriving on it.
            if (landingOnHole != null)
            {
                landingOnHole.DisableUntilPlayerExit = true;
            }

            if (doDropAnimation)
            {
                // player falling sound
                AudioController.Instance.PlaySound2D("player_falling_short", MixerGroup.None, 0.25f);

                yield return Singleton<PlayerMovementController>.Instance.Anim.DropAnimation(2f);
            }

            // Restored only after the drop animation, so the landing cannot trigger volumes during
            // it.
            Singleton<PlayerMovementController>.Instance.SetCollisionEnabled(true);
            Singleton<PlayerMovementController>.Instance.Anim.SetDirection(exitFacing);
        }
    }
}
