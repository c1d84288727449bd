using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A player's deck: the cards with the mods each one carries, and the boons. Saved as card
    /// names, each card's mods in the same order, and boon types.
    /// </summary>
    public class DeckInfo : CardCollectionInfo
    {
        private const int MIN_GBC_DECK_SIZE = 20;

        private static readonly string[] PLAYER_STARTER_DECK = new string[] { "Stoat", "Wolf", "Wolf", "Snapper" };

        /// <summary>
        /// One entry per card, in the order of cardIds. Each entry is that card's own Mods list,
        /// so mods added to a deck card are saved with it.
        /// </summary>
        [SerializeField]
        private List<List<CardModificationInfo>> cardMods = new List<List<CardModificationInfo>>();

        [SerializeField]
        private List<BoonData.Type> boonTypes = new List<BoonData.Type>();

        public List<BoonData> Boons
        {
            get
            {
                return boonTypes.ConvertAll((BoonData.Type x) => BoonsUtil.GetData(x));
            }
        }

        public override CardInfo AddCard(CardInfo card)
        {
            CardInfo cardInfo = base.AddCard(card);
            UpdateSavedCards();
            return cardInfo;
        }

        /// <summary>
        /// card must be one of this deck's cards (the instance AddCard returned).
        /// </summary>
        public void ModifyCard(CardInfo card, CardModificationInfo mod)
        {
            card.Mods.Add(mod);
            UpdateSavedCards();
        }

        public void AddBoon(BoonData.Type boon)
        {
            boonTypes.Add(boon);
        }

        public bool HasBoonOfType(BoonData.Type boon)
        {
            return boonTypes.Contains(boon);
        }

        public void ClearBoons()
        {
            boonTypes.Clear();
        }

        /// <summary>
        /// The deck a Part 1 run starts with after the tutorial.
        /// </summary>
        public void InitializeAsPlayerDeck()
        {
            foreach (string cardName in PLAYER_STARTER_DECK)
            {
                AddCard(CardLoader.GetCardByName(cardName));
            }
        }

        /// <summary>
        /// Adds numCards random Nature cards that choice nodes can offer.
        /// </summary>
        public void FillWithRandomPart1Cards(int numCards)
        {
            List<CardInfo> pool = ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.metaCategories.Contains(CardMetaCategory.ChoiceNode) && x.temple == CardTemple.Nature);
            for (int i = 0; i < numCards; i++)
            {
                AddCard(pool[Random.Range(0, pool.Count)]);
            }
        }

        /// <summary>
        /// A deck for the pixel game needs at least 20 cards.
        /// </summary>
        public bool IsValidGBCDeck()
        {
            return Cards.Count >= MIN_GBC_DECK_SIZE;
        }

        protected override void OnCardRemoved(CardInfo card)
        {
            UpdateSavedCards();
        }

        protected override void LoadCards()
        {
            base.LoadCards();
            for (int i = 0; i < Cards.Count && i < cardMods.Count; i++)
            {
                Cards[i].Mods.AddRange(cardMods[i]);
            }
            UpdateSavedCards();
        }

        /// <summary>
        /// Rewrites the saved ids and mods from Cards, so they follow its order even after a card
        /// that is not the first of its name is removed.
        /// </summary>
        private void UpdateSavedCards()
        {
            cardIds.Clear();
            cardMods.Clear();
            foreach (CardInfo card in Cards)
            {
                cardIds.Add(card.name);
                cardMods.Add(card.Mods);
            }
        }
    }
}
