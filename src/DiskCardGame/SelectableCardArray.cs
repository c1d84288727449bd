using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Lays out a list of cards on the table in rows, face up, for the player to pick from. Cards
    /// come out of the given pile and go back into it afterwards; the picked card is handed to the
    /// caller and stays on the table.
    /// </summary>
    public class SelectableCardArray : ManagedBehaviour
    {
        /// <summary>
        /// Ends when a card is picked or cancelCondition holds. cardSelectedCallback gets the picked
        /// card, and is not called when the choice was cancelled.
        /// </summary>
        public IEnumerator SelectCardFrom(List<CardInfo> cards, CardPile pile, Action<SelectableCard> cardSelectedCallback, Func<bool> cancelCondition = null, bool forPositiveEffect = true)
        {
            if (cards.Count == 0)
            {
                yield break;
            }
            SelectableCard selectedCard = null;
            yield return this.SpawnCards(cards, pile, forPositiveEffect, delegate(SelectableCard c)
            {
                selectedCard = c;
            });
            yield return new WaitUntil(() => selectedCard != null || (cancelCondition != null && cancelCondition()));
            if (selectedCard != null)
            {
                this.displayedCards.Remove(selectedCard);
                selectedCard.SetEnabled(false);
            }
            yield return this.CleanUpCards(pile);
            if (selectedCard != null && cardSelectedCallback != null)
            {
                cardSelectedCallback(selectedCard);
            }
        }

        /// <summary>
        /// Shows the cards until cancelCondition holds; picking a card only reports it, and the
        /// cards stay. cancelledCallback runs once they are put away.
        /// </summary>
        public IEnumerator DisplayUntilCancelled(List<CardInfo> cards, CardPile pile, Func<bool> cancelCondition, Action cancelledCallback, Action<SelectableCard> cardSelectedCallback)
        {
            yield return this.SpawnCards(cards, pile, true, delegate(SelectableCard c)
            {
                if (cardSelectedCallback != null)
                {
                    cardSelectedCallback(c);
                }
            });
            // The caller locked the view while the cards were laid out; looking away cancels.
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            yield return new WaitUntil(cancelCondition);
            yield return this.CleanUpCards(pile);
            if (cancelledCallback != null)
            {
                cancelledCallback();
            }
        }

        /// <summary>
        /// Cards fly from the pile (or from just above the array) to their places one after
        /// another. They can be clicked only once all are down and their special behaviours have
        /// seen them shown.
        /// </summary>
        private IEnumerator SpawnCards(List<CardInfo> cards, CardPile pile, bool forPositiveEffect, Action<SelectableCard> cardSelected)
        {
            this.ClearCardsImmediate();
            // A pair prefab (the duplicate merge's) shows the cards two at a time, one pick per
            // pair; a click on the pair picks its left card.
            int perObject = this.CardPrefab.GetComponent<SelectableCardPair>() != null ? 2 : 1;
            for (int i = 0; i + perObject <= cards.Count; i += perObject)
            {
                GameObject cardObject = UnityEngine.Object.Instantiate<GameObject>(this.CardPrefab, base.transform);
                SelectableCardPair pair = cardObject.GetComponent<SelectableCardPair>();
                SelectableCard card = pair != null ? pair.LeftCard : cardObject.GetComponent<SelectableCard>();
                if (pair != null)
                {
                    pair.SetCardInfos(cards[i], cards[i + 1]);
                    pair.CursorSelectStarted += delegate(MainInputInteractable p)
                    {
                        cardSelected(pair.LeftCard);
                    };
                }
                else
                {
                    card.Initialize(cards[i], cardSelected, null, false, null);
                }
                card.SetEnabled(false);
                cardObject.transform.position = (pile != null) ? pile.TopCardPosition : (base.transform.position + Vector3.up);
                cardObject.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
                Tween.LocalPosition(cardObject.transform, this.GetCardPosition(i / perObject, cards.Count / perObject), 0.15f, 0f, Tween.EaseOut);
                card.Anim.PlayQuickRiffleSound();
                this.displayedCards.Add(card);
                yield return new WaitForSeconds(CardPile.GetPauseBetweenCardTime(cards.Count));
            }
            yield return new WaitForSeconds(0.15f);
            foreach (SelectableCard card in new List<SelectableCard>(this.displayedCards))
            {
                foreach (SpecialCardBehaviour behaviour in card.GetComponents<SpecialCardBehaviour>())
                {
                    yield return behaviour.OnShownForCardSelect(forPositiveEffect);
                }
            }
            this.displayedCards.ForEach(delegate(SelectableCard x)
            {
                SelectableCardPair pair = x.GetComponentInParent<SelectableCardPair>();
                if (pair != null)
                {
                    pair.SetEnabled(true);
                }
                else
                {
                    x.SetEnabled(true);
                }
            });
        }

        /// <summary>
        /// The cards still shown go back face down into the pile, or slide away without one, and
        /// are destroyed.
        /// </summary>
        private IEnumerator CleanUpCards(CardPile pile)
        {
            List<SelectableCard> cards = new List<SelectableCard>(this.displayedCards);
            this.displayedCards.Clear();
            foreach (SelectableCard card in cards)
            {
                if (card == null)
                {
                    continue;
                }
                card.SetEnabled(false);
                SelectableCardPair pair = card.GetComponentInParent<SelectableCardPair>();
                if (pair != null)
                {
                    pair.SetEnabled(false);
                    base.StartCoroutine(pair.CleanUp(0.2f, Vector3.back * 4f));
                }
                else if (pile != null)
                {
                    pile.MoveCardToPile(card, true, 0f, 0.7f);
                    UnityEngine.Object.Destroy(card.gameObject, 0.65f);
                }
                else
                {
                    card.ExitBoard(0.2f, Vector3.back * 4f);
                }
                yield return new WaitForSeconds(CardPile.GetPauseBetweenCardTime(cards.Count) * 0.5f);
            }
            yield return new WaitForSeconds(0.3f);
        }

        private void ClearCardsImmediate()
        {
            foreach (SelectableCard card in this.displayedCards)
            {
                if (card != null)
                {
                    UnityEngine.Object.Destroy(card.gameObject);
                }
            }
            this.displayedCards.Clear();
        }

        /// <summary>
        /// Rows of up to maxCardsPerRow, centred on the array and running away from the player.
        /// </summary>
        private Vector3 GetCardPosition(int index, int numCards)
        {
            int row = index / this.maxCardsPerRow;
            int cardsInRow = Mathf.Min(this.maxCardsPerRow, numCards - row * this.maxCardsPerRow);
            int column = index % this.maxCardsPerRow;
            float x = ((float)column - (float)(cardsInRow - 1) * 0.5f) * this.cardSpacing.x;
            return new Vector3(x, 0.01f * (float)index, -(float)row * this.cardSpacing.y);
        }

        private GameObject CardPrefab
        {
            get
            {
                if (this.selectableCardPrefab == null)
                {
                    this.selectableCardPrefab = ResourceBank.Get<GameObject>("Prefabs/Cards/SelectableCard");
                }
                return this.selectableCardPrefab;
            }
        }

        [SerializeField]
        private GameObject selectableCardPrefab;

        [SerializeField]
        private int maxCardsPerRow = 7;

        [SerializeField]
        private Vector2 cardSpacing = new Vector2(1.4f, 2.1f);

        private List<SelectableCard> displayedCards = new List<SelectableCard>();
    }
}
