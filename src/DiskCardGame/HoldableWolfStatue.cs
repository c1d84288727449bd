/*
 * A holdable wolf statue that can be picked up only once the wolf cage is broken; before that, a
 * click that would otherwise be allowed makes it jitter in place.
 */
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
    public class HoldableWolfStatue : HoldableInteractable
    {
        /// <summary>
        /// Rest rotation the jitter returns to.
        /// </summary>
        private readonly Vector3 DEFAULT_ROTATION = new Vector3(0f, 90f, 0f);

        private const float JITTER_DURATION = 0.05f;

        /// <summary>
        /// CanPickUp is checked only on the locked path; the unlocked path defers entirely to the
        /// base pickup.
        /// </summary>
        protected override void OnCursorSelectStart()
        {
            if (StoryEventsData.EventCompleted(StoryEvent.WolfCageBroken))
            {
                base.OnCursorSelectStart();
            }
            else if (CanPickUp())
            {
                Jitter();
            }
        }

        private void Jitter()
        {
            AudioController.Instance.PlaySound3D("stone_object_short#1", MixerGroup.ExplorationSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
            // Offsets by up to 0.02 on x and z and 0.01 up, then the next tween returns to the
            // origin after JITTER_DURATION, for 0.1 s in total.
            Tween.LocalPosition(base.transform, new Vector3(Random.value * 0.02f, 0.01f, Random.value * 0.02f), JITTER_DURATION, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: false);
            Tween.LocalPosition(base.transform, Vector3.zero, JITTER_DURATION, JITTER_DURATION, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: false);
            // A random unit vector added to the Euler angles tilts by at most one degree per axis
            // before settling back.
            Tween.LocalRotation(base.transform, DEFAULT_ROTATION + Random.onUnitSphere, JITTER_DURATION, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: false);
            Tween.LocalRotation(base.transform, DEFAULT_ROTATION, JITTER_DURATION, JITTER_DURATION, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: false);
        }
    }
}
