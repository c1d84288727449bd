/*
 * Replaces a renderer's sprite with its finale sprite when Switch is called, as the finale
 * sequencer does during the finale.
 */
using UnityEngine;

namespace GBC
{
    public class StartingIslandSwitchingSprite : ManagedBehaviour
    {
		[SerializeField]
        private SpriteRenderer switchingSpriteRenderer;

		[SerializeField]
        private Sprite finaleSprite;

		public void Switch()
		{
			switchingSpriteRenderer.sprite = finaleSprite;
		}
    }
}
