// Stand-in for I2.TextAnimation.TextAnimation: plays one of the letter animations set on the
// component. Nothing moves.
using UnityEngine;

namespace I2.TextAnimation
{
    public class TextAnimation : MonoBehaviour
    {
        public void PlayAnimation(int animationSlot)
        {
        }

        public void StopAllAnimations(bool executeCallbacks = true)
        {
        }
    }
}
