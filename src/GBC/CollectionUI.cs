/*
 * Initialize takes a card list and a mode, keeps the first card of each name and goes back to page
 * 0, then RefreshPage fills the fixed slots from the current page. The page buttons and the hover
 * handlers are wired once in Start, so Initialize can be called again with a new list without
 * adding more handlers. Copy counts and badges are read from SaveData on every refresh, so they
 * follow the current deck and the viewed list.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    /// <summary>
    /// Pages through a card collection, one card per distinct name. In inventory mode each card
    /// shows the copies not yet in the deck and fades when none are left; cards never viewed in
    /// the collection carry a "new" badge.
    /// </summary>
    public class CollectionUI : ManagedBehaviour
    {
        public enum CardDisplayMode
        {
            Inventory
        }

        [SerializeField]
        private List<PixelSelectableCard> cardSlots = new List<PixelSelectableCard>();

        [SerializeField]
        private GenericUIButton previousPageButton;

        [SerializeField]
        private GenericUIButton nextPageButton;

        private List<CardInfo> cards = new List<CardInfo>();

        private List<CardInfo> distinctCards = new List<CardInfo>();

        private CardDisplayMode displayMode;

        private int currentPage;

        /// <summary>
        /// The number of pages the distinct cards need, never below 1, so an empty collection still
        /// has a page 0. For example, 10 distinct cards in 4 slots give ceil(2.5) = 3 pages.
        /// </summary>
        private int NumPages
        {
            get
            {
                return Mathf.Max(1, Mathf.CeilToInt((float)this.distinctCards.Count / (float)this.cardSlots.Count));
            }
        }

        private void Start()
        {
            this.previousPageButton.OnButtonDown += delegate
            {
                this.TurnPage(-1);
            };
            this.nextPageButton.OnButtonDown += delegate
            {
                this.TurnPage(1);
            };
            foreach (PixelSelectableCard slot in this.cardSlots)
            {
                // The foreach variable is captured fresh on each pass, so each handler previews
                // its own slot.
                slot.CursorEntered += delegate(MainInputInteractable i)
                {
                    this.OnCardHovered(slot);
                };
            }
        }

        public void Initialize(List<CardInfo> cards, CardDisplayMode displayMode)
        {
            // The list is stored by reference, so AvailableCopiesOfCard counts against whatever
            // the caller's list holds at that time.
            this.cards = cards;
            this.displayMode = displayMode;
            this.distinctCards.Clear();
            foreach (CardInfo card in cards)
            {
                // Cards are matched by name only, so all copies fold into the first one seen, and
                // the page order follows first appearance.
                if (!this.distinctCards.Exists((CardInfo x) => x.name == card.name))
                {
                    this.distinctCards.Add(card);
                }
            }
            this.currentPage = 0;
            this.RefreshPage();
        }

        public void AssignButtonDownActionToCards(Action<PixelSelectableCard> onButtonDown)
        {
            foreach (PixelSelectableCard slot in this.cardSlots)
            {
                // Each call adds one more handler to every slot. The callback receives the slot so
                // that it can read the card shown there.
                slot.CursorSelectStarted += delegate(MainInputInteractable i)
                {
                    onButtonDown(slot);
                };
            }
        }

        /// <summary>
        /// Copies of the card (matched by name) in the collection minus those in the deck, e.g. 3
        /// owned with 2 in the deck gives 1.
        /// </summary>
        public int AvailableCopiesOfCard(CardInfo card, List<CardInfo> deckCards)
        {
            int owned = this.cards.FindAll((CardInfo x) => x.name == card.name).Count;
            int inDeck = deckCards.FindAll((CardInfo x) => x.name == card.name).Count;
            // Goes negative when the deck holds more copies of a name than the list given to
            // Initialize.
            return owned - inDeck;
        }

        public void RefreshPage()
        {
            // Pulls a page turn back into range, for example with 3 pages a step from page 2 to
            // page 3 returns to page 2. It also covers a shorter list given after paging.
            this.currentPage = Mathf.Clamp(this.currentPage, 0, this.NumPages - 1);
            for (int i = 0; i < this.cardSlots.Count; i++)
            {
                PixelSelectableCard slot = this.cardSlots[i];
                // Slot i on page p shows distinct card p * slotCount + i, so page 1 with 4 slots
                // shows indices 4 to 7. Slots past the end of the list are hidden.
                int index = this.currentPage * this.cardSlots.Count + i;
                if (index >= this.distinctCards.Count)
                {
                    slot.gameObject.SetActive(false);
                    continue;
                }
                CardInfo card = this.distinctCards[index];
                slot.gameObject.SetActive(true);
                slot.SetInfo(card);
                if (this.displayMode == CardDisplayMode.Inventory)
                {
                    slot.ShowCount(this.AvailableCopiesOfCard(card, SaveData.Data.deck.Cards));
                }
                // The badge shows until the name is added to the viewed list, which OnCardHovered
                // does.
                slot.SetNewBadgeShown(!SaveData.Data.cardsViewedInCollection.Contains(card.name));
            }
            // Each arrow is shown only when a page exists in its direction, so TurnPage is never
            // reached from the first or the last page.
            this.previousPageButton.gameObject.SetActive(this.currentPage > 0);
            this.nextPageButton.gameObject.SetActive(this.currentPage < this.NumPages - 1);
        }

        /// <summary>
        /// Hovering previews the card and records it as viewed, which drops its "new" badge.
        /// </summary>
        private void OnCardHovered(PixelSelectableCard slot)
        {
            Singleton<CardPreviewPanel>.Instance.DisplayCard(slot.RenderInfo, null, false);
            // The check keeps each name in the viewed list only once.
            if (!SaveData.Data.cardsViewedInCollection.Contains(slot.Info.name))
            {
                SaveData.Data.cardsViewedInCollection.Add(slot.Info.name);
            }
            slot.SetNewBadgeShown(false);
        }

        private void TurnPage(int direction)
        {
            this.currentPage += direction;
            MenuController.PlayMenuCrunchSound(false);
            this.RefreshPage();
        }
    }
}
