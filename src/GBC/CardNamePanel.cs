using DiskCardGame;
using UnityEngine;

namespace GBC
{
    /// <summary>
    /// A row in the deck list: one card's name and how many copies the deck holds.
    /// </summary>
    public class CardNamePanel : GenericUIButton
    {
        [SerializeField]
        private PixelText nameText;

        [SerializeField]
        private PixelText countText;

        public CardInfo Card { get; private set; }

        /// <summary>
        /// The count shows only for two or more copies.
        /// </summary>
        public void ShowCard(CardInfo card, int count)
        {
            this.Card = card;
            base.gameObject.SetActive(true);
            this.nameText.SetText(card.DisplayedNameLocalized, false);
            this.countText.SetText(count > 1 ? "x" + count : "", false);
        }
    }
}
