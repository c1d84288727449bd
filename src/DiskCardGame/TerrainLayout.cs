/*
 * Moves the health text and ability icons left and hides the attack value. It checks again before
 * each render, so a playable card with positive attack still shows it.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class TerrainLayout : CardAppearanceBehaviour
    {
        private readonly Vector2 ABILITIES_OFFSET = new Vector2(-0.1f, 0f);

        public override void ApplyAppearance()
        {
            UpdateAttackHidden();
            Card.RenderInfo.healthTextOffset = new Vector2(-0.11f, 0f);
            Card.RenderInfo.defaultAbilitiesOffset = ABILITIES_OFFSET;
            Card.AbilityIcons.OffsetDefaultIconsPosition(ABILITIES_OFFSET);
        }

        public override void OnPreRenderCard()
        {
            UpdateAttackHidden();
        }

        private void UpdateAttackHidden()
        {
            // Hidden by default; only a PlayableCard with Attack above 0 shows it, so any other
            // card, or an attack of 0, stays hidden.
            Card.RenderInfo.hiddenAttack = true;
            if (Card is PlayableCard && (Card as PlayableCard).Attack > 0)
                Card.RenderInfo.hiddenAttack = false;
        }
    }
}
