/*
 * A card pile the player can read and take. Its text lines are shown with a Take/Leave prompt.
 * Taking it hides the pile, adds either a starter deck or a fixed card list to the collection,
 * confirms with a message and can complete a story event. CardsPickedUp is set once the cards are
 * added and the confirmation is dismissed. Hide fades out and disables the pile without granting
 * anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using Sirenix.OdinInspector;

using DiskCardGame;

namespace GBC
{
    public class PickupCardPileVolume : DisplayTextVolume
    {
        [Header("Card Pile")]

        [SerializeField]
        private GameObject pileObject;

        [SerializeField]
        private bool isStarterDeck;

        [ShowIf("isStarterDeck", true)]
        [SerializeField]
        private CardTemple starterDeckType;

        [SerializeField]
        private List<CardInfo> cards;

        [SerializeField]
        private bool storyEventOnPickup;

        [ShowIf("storyEventOnPickup", true)]
        [SerializeField]
        private StoryEvent onPickupStoryEvent;

        public bool CardsPickedUp { get; private set; }

        public void Hide()
        {
            // The fade-out plays only while the pile is active in the hierarchy; both colliders
            // are turned off either way.
            if (pileObject.activeInHierarchy)
            {
                pileObject.GetComponent<Animator>().Play("fade out");
            }

            GetComponent<Collider2D>().enabled = false;
            pileObject.GetComponent<Collider2D>().enabled = false;
        }

        protected override IEnumerator ShowSingleTextLine(string message, bool lastLine)
        {
            // Every line gets the same prompt with lastLine forced true, and
            // OnTextBoxButtonPressed handles the choice.
            yield return Singleton<TextBox>.Instance.ShowUntilInput(message, style, null, screenPosition, 0f, true, false, new TextBox.Prompt("Take the deck.", "Leave it.", 
                new System.Action<int>(OnTextBoxButtonPressed)), true, Emotion.Neutral);
        }

        private void OnTextBoxButtonPressed(int buttonIndex)
        {
            // Button 0 is "Take the deck."; "Leave it." does nothing, so the volume's collider
            // stays on.
            if (buttonIndex == 0)
            {
                // Started as its own coroutine, separate from the base PlayMessage, which is still
                // running.
                StartCoroutine(PickupCardsSequence());
            }
        }

        private IEnumerator PickupCardsSequence()
        {
            // Disabled first, so no new interaction starts during the sequence; this sequence
            // never turns it back on.
            GetComponent<Collider2D>().enabled = false;
            yield return new WaitForEndOfFrame();

            Singleton<PlayerMovementController>.Instance.SetEnabled(false);

            yield return new WaitForSeconds(0.2f);

            pileObject.SetActive(false);

            yield return new WaitForSeconds(0.2f);

            if (isStarterDeck)
            {
                // Starter decks hold card names, and each name is resolved through CardLoader
                // before it is collected.
                foreach (var cardName in StarterDecks.GetDeck(starterDeckType))
                {
                    var cardInfo = CardLoader.GetCardByName(cardName);
                    SaveManager.SaveFile.CollectGBCCard(cardInfo);
                }
            }
            else
            {
                foreach (var card in cards)
                {
                    SaveManager.SaveFile.CollectGBCCard(card);
                }
            }

            yield return Singleton<TextBox>.Instance.ShowUntilInput("The cards were added to your collection.", style, null, 
                screenPosition, 0f, true, false, null, true, Emotion.Neutral);

            // Set only after the confirmation text is dismissed.
            CardsPickedUp = true;

            if (storyEventOnPickup)
            {
                StoryEventsData.SetEventCompleted(onPickupStoryEvent);
            }

            Singleton<PlayerMovementController>.Instance.SetEnabled(true);
        }

        private void FillUpStockCards()
        {
            StockCardToAmount(CardLoader.GetCardByName("Squirrel"), 10);
            StockCardToAmount(CardLoader.GetCardByName("Skeleton"), 10);
            StockCardToAmount(CardLoader.GetCardByName("MoxEmerald"), 10);
            StockCardToAmount(CardLoader.GetCardByName("MoxRuby"), 10);
            StockCardToAmount(CardLoader.GetCardByName("MoxSapphire"), 10);
        }

        /// <summary>
        /// Collects copies until the collection holds at least amount cards with that name; with 7
        /// held and amount 10, three are added, and with 12 held none are.
        /// </summary>
        private void StockCardToAmount(CardInfo card, int amount)
        {
            while (SaveData.Data.collection.Cards.FindAll(delegate (CardInfo x)
            {
                return x.name == card.name;
            }).Count < amount)
            {
                SaveManager.SaveFile.CollectGBCCard(card);
            }
        }
    }
}
