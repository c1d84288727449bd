/*
 * Picks a start-screen look from an inspector list of themes and applies it once in Start. Each
 * theme is tied to a story event. The last theme in list order whose event is completed wins, with
 * the first entry as the fallback, so later unlocks belong later in the list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DiskCardGame
{
    public class StartScreenThemeSetter : MonoBehaviour
    {
        [System.Serializable]
        public class Theme
        {
            public StoryEvent triggeringEvent;

            public Sprite bgSpriteWide;
            public Sprite bgSpriteTop;
            public Sprite bgSpriteBottom;

            public Sprite slotSpriteDefault;
            public Sprite slotSpriteMediumlight;
            public Sprite slotSpriteHighlight;

            public Color fillColor;
        }

        [SerializeField]
        private List<Theme> themes;

        [Header("References")]
        [SerializeField]
        private SpriteRenderer backgroundWideFill;
        [SerializeField]
        private SpriteRenderer topBanner;
        [SerializeField]
        private SpriteRenderer bottomBanner;
        [SerializeField]
        private SpriteRenderer fill1;
        [SerializeField]
        private SpriteRenderer fill2;
        [SerializeField]
        private MenuSlot menuSlot;

        private void Start()
        {
            // Needs at least one theme, since indexing an empty list throws. Example: with events
            // A and B both completed, themes [default, A, B] yield B.
            Theme currentTheme = themes[0];
            foreach (var t in themes)
            {
                if (StoryEventsData.EventCompleted(t.triggeringEvent))
                {
                    currentTheme = t;
                }
            }

            SetTheme(currentTheme);
        }

        private void SetTheme(Theme t)
        {
            // Both fill renderers share one tint, and the menu slot gets the sprites for its three
            // highlight states.
            fill1.color = fill2.color = t.fillColor;
            backgroundWideFill.sprite = t.bgSpriteWide;
            topBanner.sprite = t.bgSpriteTop;
            bottomBanner.sprite = t.bgSpriteBottom;

            menuSlot.SetSprites(t.slotSpriteDefault, t.slotSpriteMediumlight, t.slotSpriteHighlight);
        }
    }
}
