/*
 * A toggle button that flips its pressed state and check mark on each press and shrinks slightly
 * while pressed. Hover tint is applied to both sprites using colors the caller passes in.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class CaptchaToggleButton : ManagedBehaviour
    {
        [SerializeField]
        private SpriteRenderer mainRenderer;
        
        [SerializeField]
        private SpriteRenderer checkmark;

        public bool Pressed { get; private set; }

        public void SetMainSprite(Sprite sprite)
        {
            this.mainRenderer.sprite = sprite;
        }

        public void OnCursorEnter(Color highLightColor)
        {
            this.mainRenderer.color = highLightColor;
            this.checkmark.color = highLightColor;
        }

        public void OnCursorExit(Color defaultColor)
        {
            this.mainRenderer.color = defaultColor;
            this.checkmark.color = defaultColor;
        }

        /// <summary>
        /// Any running scale tween on this transform is stopped first, so rapid presses don't leave
        /// two tweens competing. A pressed button scales to 0.925 and an unpressed one back to 1,
        /// over 0.15 seconds.
        /// </summary>
        public void OnPressed()
        {
            this.Pressed = !this.Pressed;
            this.checkmark.enabled = this.Pressed;
            Tween.Stop(base.transform.GetInstanceID());
            Tween.LocalScale(base.transform, Vector3.one * (this.Pressed ? 0.925f : 1f), 0.15f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
        }

        /// <summary>
        /// Resets instantly without a tween; the puzzles call this when each phase loads.
        /// </summary>
        public void Unpress()
        {
            this.Pressed = false;
            this.checkmark.enabled = false;
            base.transform.localScale = Vector3.one;
        }
    }
}
