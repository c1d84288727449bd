/*
 * Base for components that change a card's look. Subclasses must implement ApplyAppearance and may
 * override the reset, added-to-deck and pre-render hooks, which do nothing by default.
 */
using UnityEngine;

namespace DiskCardGame
{
    public abstract class CardAppearanceBehaviour : ManagedBehaviour
    {
        public enum Appearance
        {
            StaticGlitch,
            FullCardPortrait,
            TerrainBackground,
            RareCardColors,
            AddSnelkDecals,
            AnimatedPortrait,
            GoldEmission,
            RareCardBackground,
            AlternatingBloodDecal,
            TerrainLayout,
            DynamicPortrait,
            GiantAnimatedPortrait,
            HologramPortrait,
            SexyGoat
        }

        protected Card Card
        {
            get
            {
                // Looks up the Card on the same GameObject at each access, so a subclass has to
                // sit beside a Card component.
                return GetComponent<Card>();
            }
        }

        public abstract void ApplyAppearance();

        public virtual void ResetAppearance()
        {
        }

        public virtual void OnCardAddedToDeck()
        {
        }

        public virtual void OnPreRenderCard()
        {
        }
    }
}
