/*
 * A toggle button that also shows a per-phase picture in a second sprite renderer.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class ImageCaptchaButton : CaptchaToggleButton
    {
        [SerializeField]
        private SpriteRenderer image;

        public void SetImage(Sprite sprite)
        {
            this.image.sprite = sprite;
        }
    }
}
