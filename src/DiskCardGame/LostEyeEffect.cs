using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Darkens the side of the screen of the lost eye; its alpha is the intensity.
    /// </summary>
    public class LostEyeEffect : ScreenEffect
    {
        [SerializeField]
        private SpriteRenderer eyeMask;

        public override void SetIntensity(float intensity, float transitionDuration)
        {
            Color color = new Color(this.eyeMask.color.r, this.eyeMask.color.g, this.eyeMask.color.b, intensity);
            if (transitionDuration <= 0f)
            {
                this.eyeMask.color = color;
            }
            else
            {
                Tween.Color(this.eyeMask, color, transitionDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
            }
        }
    }
}
