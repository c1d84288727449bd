/*
 * Plays a hit animation and sound on the mushroom each time it is clicked.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class MushroomInteractable : MainInputInteractable
    {
        [SerializeField]
        private Animator anim;

        protected override void OnCursorSelectStart()
        {
            // Restarting at normalized time 0 makes every click replay the animation from the
            // start.
            anim.Play("hit", 0, 0f);
            AudioController.Instance.PlaySound3D("small_mushroom_hit", MixerGroup.TableObjectsSFX, base.transform.position, 0.5f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
        }
    }
}
