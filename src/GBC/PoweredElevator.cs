/*
 * Elevator that, once powered, shows its powered frame, opens its doors and activates the hole
 * volume.
 */
using UnityEngine;

namespace GBC
{
    public class PoweredElevator : TemplePoweredDevice
    {
        [SerializeField]
        private SpriteRenderer frameRenderer;

        [SerializeField]
        private Sprite frameOnSprite;

        [SerializeField]
        private HoleVolume hole;

        [SerializeField]
        private Animator doorsAnim;

        protected override void OnBecomePowered(bool immediate = false)
        {
            frameRenderer.sprite = frameOnSprite;
            // A normalized time of 1 jumps straight to the opened end on load, and 0 plays the
            // opening from the start.
            doorsAnim.Play("open", 0, immediate ? 1 : 0);
            hole.gameObject.SetActive(true);
        }
    }
}
