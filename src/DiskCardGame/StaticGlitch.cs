/*
 * Overlays the card's stats layer with a static material and a four-frame animated sprite. It
 * keeps the previous material so ResetAppearance can restore it and remove the animator.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class StaticGlitch : CardAppearanceBehaviour
    {
        private Material baseMat;

        public override void ApplyAppearance()
        {
            CreateStaticEffect();
        }

        public override void ResetAppearance()
        {
            // Restores the material saved by CreateStaticEffect, so ApplyAppearance has to have
            // run first.
            Card.StatsLayer.Material = baseMat;
            Destroy(Card.StatsLayer.Renderer.GetComponent<AnimatingSprite>());
        }

        private void CreateStaticEffect()
        {
            baseMat = Card.StatsLayer.Material;

            Card.StatsLayer.Material = ResourceBank.Get<Material>("Art/Materials/Static_Card");

            AnimatingSprite animSprite = Card.StatsLayer.Renderer.gameObject.AddComponent<AnimatingSprite>();

            // Loads frames 1 to 4 inclusive, in order.
            for (int i = 1; i <= 4; i++)
            {
                animSprite.textureFrames.Add(ResourceBank.Get<Texture2D>("Art/Cards/Special/Static_Card_" + i));
            }

            animSprite.StartAnimating();
        }
    }
}
