/*
 * Moves the player into another room inside the same scene when the player walks into this
 * trigger. Entering starts TransitionSequence. It locks pausing and movement, optionally changes
 * the music loop and low-pass cutoff, and runs the PreFadeSequence hook. Then it fades out, moves
 * the camera and player, fades in, runs PostFadeSequence, and finally restores control and raises
 * transitionCompleteEvent. Subclasses such as staircases fill the two hooks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

namespace GBC
{
    public class RoomTransitionVolume : PlayerCollisionVolume
    {
        [SerializeField]
        private Transform destinationRoom;

        [SerializeField]
        private Transform exitMarker;

        [SerializeField]
        private EventTrigger.TriggerEvent transitionCompleteEvent;

        [Header("Audio")]
        [SerializeField]
        private bool changeAudioLoop;
        /// <summary>
        /// Odin shows these fields in the inspector only when changeAudioLoop is ticked.
        /// </summary>
        [ShowIf("changeAudioLoop", true)]
        [SerializeField]
        private string audioId;
        [ShowIf("changeAudioLoop", true)]
        [SerializeField]
        private float loopVolume = 0.55F;
        [SerializeField]
        private bool changeLoopCutoff;
        [ShowIf("changeLoopCutoff", true)]
        [SerializeField]
        private float loopCutoff;

        /// <summary>
        /// Length of the music crossfade. It runs alongside the visual fade, which does not wait
        /// for it.
        /// </summary>
        [SerializeField]
        private float transitionDuration;

        /// <summary>
        /// Moves the camera to the room parent's position and passes the parent's name, then
        /// teleports the player to playerPosition.
        /// </summary>
        public static void ChangeRoom(Transform roomParent, Vector2 playerPosition)
        {
            Singleton<CameraController>.Instance.SetRoom(roomParent.position, roomParent.gameObject.name);
            Singleton<PlayerMovementController>.Instance.transform.position = playerPosition;
        }

        public IEnumerator TransitionSequence()
        {
            PauseMenu.pausingDisabled = true;
            // The enabled flag is set directly rather than through SetEnabled, so this does not
            // depend on the auto-move guard.
            Singleton<PlayerMovementController>.Instance.enabled = false;

            if (changeAudioLoop)
            {
                AudioController.Instance.CrossFadeLoop(audioId, transitionDuration, loopVolume);
            }

            if (changeLoopCutoff)
            {
                // Fades the BGM low-pass mixer parameter to loopCutoff over 0.5 seconds.
                AudioController.Instance.FadeBGMMixerParam("BGMLowpassFreq", loopCutoff, 0.5F);
            }

            yield return PreFadeSequence();

            AudioController.Instance.PlaySound2D("chipDelay_1", MixerGroup.None);
            Singleton<CameraEffects>.Instance.FadeOut();
            // Waits 0.7 seconds so the fade-out can finish before the room changes under a dark
            // screen.
            yield return new WaitForSeconds(0.7F);

            //position player in destinationRoom
            ChangeRoom(destinationRoom, exitMarker.position);

            Singleton<CameraEffects>.Instance.FadeIn();

            yield return PostFadeSequence();

            Singleton<PlayerMovementController>.Instance.enabled = true;
            PauseMenu.pausingDisabled = false;
            // The event is invoked with null event data.
            transitionCompleteEvent?.Invoke(null);
        }

        protected virtual IEnumerator PreFadeSequence()
        {
            yield break;
        }

        protected virtual IEnumerator PostFadeSequence()
        {
            yield break;
        }

        protected override void OnPlayerCollision()
        {
            StartCoroutine(TransitionSequence());
        }
    }
}
