using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The cards left to draw in a battle, shuffled by seed when the piles are set up. It holds
    /// the same CardInfo objects it was given, so callers can look their own cards up in it.
    /// </summary>
    public class Deck : MonoBehaviour
    {
        [SerializeField]
        private SelectableCardArray tutorCardArray;

        private List<CardInfo> cards = new List<CardInfo>();

        private int randomSeed;

        public int CardsInDeck
        {
            get
            {
                return cards.Count;
            }
        }

        public void Initialize(List<CardInfo> cardList, int randomSeed)
        {
            this.randomSeed = randomSeed;
            cards = new List<CardInfo>(cardList);
            // Each position swaps with a seeded pick from the positions not yet fixed, so the
            // same seed gives the same order.
            for (int i = cards.Count - 1; i > 0; i--)
            {
                int j = SeededRandom.Range(0, i + 1, this.randomSeed++);
                CardInfo card = cards[i];
                cards[i] = cards[j];
                cards[j] = card;
            }
        }

        public void AddCard(CardInfo card)
        {
            cards.Add(card);
        }

        public void ClearCards()
        {
            cards.Clear();
        }

        public bool HasCard(CardInfo card)
        {
            return cards.Contains(card);
        }

        public CardInfo GetCardByName(string cardName)
        {
            return cards.Find((CardInfo x) => x.name == cardName);
        }

        /// <summary>
        /// Takes the top card. Returns null when the deck is empty.
        /// </summary>
        public CardInfo Draw()
        {
            if (cards.Count == 0)
            {
                return null;
            }
            return Draw(cards[0]);
        }

        /// <summary>
        /// Takes the given card out of the deck. Returns null when the deck does not hold it.
        /// </summary>
        public CardInfo Draw(CardInfo card)
        {
            if (!cards.Remove(card))
            {
                return null;
            }
            return card;
        }

        /// <summary>
        /// Picks an opening hand of numCards without drawing it. The hand starts with startingCards
        /// (which need not be in the deck). With cheapCardRequired, a card that costs no blood,
        /// bones or gems and at most 1 energy is added first when the hand has none. The rest are
        /// seeded picks from the deck.
        /// </summary>
        public List<CardInfo> GetFairHand(int numCards, bool cheapCardRequired = true, List<CardInfo> startingCards = null)
        {
            List<CardInfo> hand = new List<CardInfo>();
            if (startingCards != null)
            {
                hand.AddRange(startingCards);
            }
            List<CardInfo> pool = cards.FindAll((CardInfo x) => !hand.Contains(x));
            if (cheapCardRequired && hand.Count < numCards && !hand.Exists(IsCheap))
            {
                List<CardInfo> cheapCards = pool.FindAll(IsCheap);
                if (cheapCards.Count > 0)
                {
                    CardInfo cheapCard = cheapCards[SeededRandom.Range(0, cheapCards.Count, randomSeed++)];
                    hand.Add(cheapCard);
                    pool.Remove(cheapCard);
                }
            }
            while (hand.Count < numCards && pool.Count > 0)
            {
                CardInfo card = pool[SeededRandom.Range(0, pool.Count, randomSeed++)];
                hand.Add(card);
                pool.Remove(card);
            }
            return hand;
        }

        /// <summary>
        /// The player picks any card from the deck, which is then drawn into the hand.
        /// </summary>
        public IEnumerator Tutor()
        {
            SelectableCard selectedCard = null;
            yield return tutorCardArray.SelectCardFrom(new List<CardInfo>(cards), CardDrawPiles3D.Instance.Pile, delegate(SelectableCard c)
            {
                selectedCard = c;
            });
            if (selectedCard != null)
            {
                CardInfo selectedInfo = selectedCard.Info;
                Object.Destroy(selectedCard.gameObject);
                yield return Singleton<CardDrawPiles>.Instance.DrawCardFromDeck(selectedInfo, null);
            }
        }

        private static bool IsCheap(CardInfo card)
        {
            return card.BloodCost == 0 && card.BonesCost == 0 && card.GemsCost.Count == 0 && card.EnergyCost <= 1;
        }
    }
}
