// Stand-in for I2.TextAnimation.TextAnimation: plays one of the letter animations set on the
// component. Nothing moves; it records which animation slot is playing (-1 for none).
using UnityEngine;

namespace I2.TextAnimation
{
    public class TextAnimation : MonoBehaviour
    {
        public int PlayingAnimation { get; private set; } = -1;

        public void PlayAnimation(int animationSlot)
        {
            PlayingAnimation = animationSlot;
        }

        public void StopAllAnimations(bool executeCallbacks = true)
        {
            PlayingAnimation = -1;
        }
    }
}
