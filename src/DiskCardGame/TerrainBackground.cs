/*
 * When applied, replaces the card's base texture with an empty terrain card texture.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class TerrainBackground : CardAppearanceBehaviour
    {
        public override void ApplyAppearance()
        {
            Card.RenderInfo.baseTextureOverride = ResourceBank.Get<Texture>("Art/Cards/card_terrain_empty");
        }
    }
}
