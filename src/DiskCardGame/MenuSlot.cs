/*
 * Provides the drop target for menu cards. MenuController enables, highlights and starts or stops
 * its flashing, and releasing the cursor over it hands control back to
 * MenuController.OnSlotSelected. Hovering swaps it to its highlighted sprite and stops the
 * flashing; leaving restores the default sprite and restarts flashing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class MenuSlot : MainInputInteractable
    {
        public override CursorType CursorType => CursorType.Place;
        protected override bool CollisionIs2D => true;

        [SerializeField]
        private Sprite defaultSprite;
        [SerializeField]
        private Sprite highlightedSprite;
        [SerializeField]
        private AnimatingSprite flashingAnim;

        // Functions

        public void SetSprites(Sprite defaultSprite, Sprite mediumlightedSprite, Sprite highlightedSprite)
        {
            this.defaultSprite = defaultSprite;
            this.highlightedSprite = highlightedSprite;

            SetHighlighted(false);
            flashingAnim.frames = new List<Sprite>
            {
                defaultSprite,
                mediumlightedSprite
            };
        }

        /// <summary>
        /// Starting always restarts the animation from frame one. Stopping with immediate just
        /// disables the component, while the normal stop goes through StopAnimating.
        /// </summary>
        public void SetFlashing(bool flashing, bool immediate = false)
        {
            if (flashing)
            {
                flashingAnim.StartFromBeginning();
            }
            else if (immediate)
            {
                flashingAnim.enabled = false;
            }
            else
            {
                flashingAnim.StopAnimating();
            }
        }

        // Overrides

        protected override void OnCursorSelectEnd()
        {
            MenuController.Instance.OnSlotSelected();
        }

        protected override void OnCursorEnter()
        {
            // Flashing is stopped at once, before the highlighted sprite is applied.
            SetFlashing(false, true);
            SetHighlighted(true);
        }

        protected override void OnCursorExit()
        {
            SetHighlighted(false);
            SetFlashing(true);
        }

        public void SetHighlighted(bool highlighted)
        {
            GetComponent<SpriteRenderer>().sprite = highlighted ? highlightedSprite : defaultSprite;
        }
    }
}
