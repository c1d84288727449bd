/*
 * Bridge that opens once its conduit panels are solved. The frame switches to its powered sprite
 * and the blocking collider turns off at once. The bridge sprite changes either immediately or
 * after 0.35 seconds with a crunch sound.
 */
using UnityEngine;

namespace GBC
{
    public class PoweredBridge : TemplePoweredDevice
    {
        [SerializeField]
        private SpriteRenderer frameRenderer;

        [SerializeField]
        private SpriteRenderer bridgeRenderer;

        [SerializeField]
        private Sprite frameOnSprite;

        [SerializeField]
        private Sprite bridgeOnSprite;

        [SerializeField]
        private Collider2D blockingCollider;

        protected override void OnBecomePowered(bool immediate = false)
        {
            frameRenderer.sprite = frameOnSprite;
            blockingCollider.enabled = false;

            // The immediate flag comes from TemplePoweredDevice.Start, so a bridge already powered
            // on load appears without delay or sound.
            if (immediate)
            {
                bridgeRenderer.sprite = bridgeOnSprite;
            }
            else
            {
                CustomCoroutine.WaitThenExecute(0.35f, () =>
                {
                    bridgeRenderer.sprite = bridgeOnSprite;
                    AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.6f);
                });
            }
        }
    }
}
