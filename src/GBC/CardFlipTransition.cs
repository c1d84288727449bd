using System.Collections;
using UnityEngine;

namespace GBC
{
    /// <summary>
    /// Scene transition of cards flipping over the whole screen: Out covers the screen with cards,
    /// In flips them away again.
    /// </summary>
    public class CardFlipTransition : ManagedBehaviour
    {
        [SerializeField]
        private Animator anim;

        private const float TRANSITION_OUT_LENGTH = 1f;

        public void TransitionIn()
        {
            this.anim.gameObject.SetActive(true);
            this.anim.Play("transition_in", 0, 0f);
        }

        /// <summary>
        /// Ends once the screen is covered.
        /// </summary>
        public IEnumerator TransitionOutSequence()
        {
            this.anim.gameObject.SetActive(true);
            this.anim.Play("transition_out", 0, 0f);
            AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.35f, 0f, null, null, null, null, false);
            yield return new WaitForSeconds(TRANSITION_OUT_LENGTH);
        }
    }
}
