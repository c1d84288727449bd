/*
 * Drives the deck-editing screen. Pressing a card in the collection adds a copy to the saved deck,
 * and pressing a name panel removes the last copy with that name. Every change goes through
 * UpdatePanelContents, which rebuilds the grouped name-to-count entries, redraws the visible
 * panels, refreshes the count text and buttons, and re-clamps the scroll. The deck is read and
 * written directly through SaveData.Data.deck; deckPanelEntries and currentScroll are view state
 * derived from it. Auto-complete empties the deck and asks AutoDeckBuilder for a full list. A
 * coroutine then re-adds the cards one at a time while cursor interaction, pausing and the parent
 * menu are locked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DiskCardGame;

namespace GBC
{
	public class DeckBuildingUI : ManagedBehaviour
	{
		public override bool UpdateWhenPaused => true;
		
		private void Start()
		{
			InitializeNamePanels();
			collection.AssignButtonDownActionToCards(OnCardPressed);
			UpdatePanelContents();
			// Dragging the scrollbar delivers a 0..1 position, which OnScrollbarGrabbedAndMoved
			// turns back into an entry offset.
			scrollBar.MovedToScrollWhileGrabbing += OnScrollbarGrabbedAndMoved;
			UpdateScroll();

			// Auto-complete reacts to the button's release, while clearing reacts when a cursor
			// selection on its button ends.
			autoCompleteButton.OnButtonUp += ((GenericUIButton b) => OnAutoCompletePressed());
			clearDeckButton.CursorSelectEnded += (i) => OnClearDeckPressed();
		}

		public void Initialize()
		{
			// Fills the collection half from the saved collection, then redraws the deck half so
			// both reflect the same save data.
			collection.Initialize(SaveData.Data.collection.Cards, CollectionUI.CardDisplayMode.Inventory);
			UpdatePanelContents();
		}
		
		public override void ManagedUpdate()
		{
			ShowDeckIsValid(SaveData.Data.deck.IsValidGBCDeck());
			// Deck scrolling is only read while the description scrollbar is hidden or the cursor
			// is on a name panel, so the two scrollable areas don't both react to one input.
			if (!descriptionScrollBar.Shown ||
			    Singleton<InteractionCursor>.Instance.CurrentInteractable is CardNamePanel)
			{
				// The wheel counts only beyond the 0.05 dead zone; going past either end is
				// harmless because UpdateScroll clamps the offset.
				if (InputButtons.GetButtonDown(Button.LookUp) ||
				    Input.GetAxis(Button.ScrollWheel.ToString()) > SCROLLWHEEL_THRESHOLD)
				{
					this.currentScroll--;
					this.UpdateScroll();
				}
				if (InputButtons.GetButtonDown(Button.LookDown) ||
				    Input.GetAxis(Button.ScrollWheel.ToString()) < -SCROLLWHEEL_THRESHOLD)
				{
					this.currentScroll++;
					this.UpdateScroll();
				}
			}
			// Truncating unscaledTime*2 flips parity every half second. While deck modification
			// isn't learned and the deck is invalid, the texts blink: t=1.3 gives 2 (even,
			// hidden), t=1.6 gives 3 (shown).
			if ((int)(Time.unscaledTime * 2f) % 2 == 0 &&
			    !ProgressionData.LearnedMechanic(MechanicsConcept.GBCModifyDeck) &&
			    !SaveData.Data.deck.IsValidGBCDeck())
			{
				cardCountText.gameObject.SetActive(false);
				invalidText.gameObject.SetActive(false);
			}
			else
			{
				cardCountText.gameObject.SetActive(true);
				invalidText.gameObject.SetActive(true);
			}
		}
		
		private void InitializeNamePanels()
		{
			foreach (CardNamePanel panel in cardPanels)
			{
				// Each handler captures its own panel, so pressing any panel removes a copy of
				// that panel's card.
				panel.OnButtonDown += ((GenericUIButton b) => OnNamePanelPressed(panel));
				// Hovering previews the card and records its name in cardsViewedInCollection,
				// adding it only once.
				panel.CursorEntered += delegate(MainInputInteractable i)
				{
					this.previewPanel.DisplayCard(new CardRenderInfo(panel.Card), null, false);
					MenuController.PlayMenuCrunchSound(false);
					if (!SaveData.Data.cardsViewedInCollection.Contains(panel.Card.name))
					{
						SaveData.Data.cardsViewedInCollection.Add(panel.Card.name);
					}
				};
			}
		}
		
		private void OnClearDeckPressed()
		{
			AudioController.Instance.PlaySound2D("chipDelay_2", MixerGroup.GBCSFX, 0.75f, 0f, null, null, null, null, false);
			AudioController.Instance.PlaySound2D("toneless_plonklow", MixerGroup.GBCSFX, 0.4f, 0f, null, null, null, null, false);
			// Loops over a copy so the enumeration doesn't run over a list that RemoveCard may
			// change.
			List<CardInfo> deckCardsCopy = new List<CardInfo>(SaveData.Data.deck.Cards);
			foreach (var cardInfo in deckCardsCopy)
			{
				SaveData.Data.deck.RemoveCard(cardInfo);
			}
			UpdatePanelContents();
		}

		private void OnAutoCompletePressed()
		{
			// Builds the pool the builder may draw from: the collection minus one copy per deck
			// card, matched by name. Example: three copies of X in the collection and two in the
			// deck leave one X in the pool.
			var collectionCards = new List<CardInfo>(SaveData.Data.collection.Cards);
			var deckCards = new List<CardInfo>(SaveData.Data.deck.Cards);
			foreach (CardInfo cardInDeck in deckCards)
			{
				CardInfo cardInfo = collectionCards.Find((x) => x.name == cardInDeck.name);
				if (cardInfo != null)
					collectionCards.Remove(cardInfo);
			}
			
			// The deck is emptied here; AutoCompleteSequence puts the existing cards back before
			// adding the new ones.
			deckCards.ForEach((x) => SaveData.Data.deck.RemoveCard(x));
			var autoCompletedDeck = AutoDeckBuilder.CompleteDeck(deckCards, collectionCards);
			StartCoroutine(AutoCompleteSequence(deckCards, autoCompletedDeck));
		}

		/// <summary>
		/// Cards in completedDeck that existingDeck already contains are skipped, since they were
		/// re-added in the first loop without animation.
		/// </summary>
		private IEnumerator AutoCompleteSequence(List<CardInfo> existingDeck, List<CardInfo> completedDeck)
		{
			const string audioGroupKey = "cards_filling";

			AudioController.Instance.PlaySound2D("chipDelay_3", MixerGroup.GBCSFX, 1f, 0f, null,
				new AudioParams.Repetition(0.2f, audioGroupKey));
			Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
			PauseMenu.pausingDisabled = true;
			
			MenuController menu = GetComponentInParent<MenuController>();
			menu.enabled = false;
			autoCompleteButton.SetEnabled(false);
			p03FacePanel.SetActive(true);
			var p03Anim = p03FacePanel.GetComponentInChildren<Animator>();
			p03Anim.Play("fade_in", 0, 0f);
			p03Anim.speed = 3f;
			// Start time lets the end of the sequence last at least half a second, however few
			// cards were added.
			float startTime = Time.unscaledTime;
			
			foreach (CardInfo cardInfo in existingDeck)
			{
				SaveData.Data.deck.AddCard(cardInfo);
			}
			foreach (CardInfo cardInfo in completedDeck)
			{
				if (existingDeck.Contains(cardInfo))
					continue;

				SaveData.Data.deck.AddCard(cardInfo);
				UpdatePanelContents();
				// Pitch rises 0.025 per card from 0.8, capped at 1.3; 12 cards give 1.1 and the
				// cap is reached at 20.
				AudioController.Instance.PlaySound2D("chipBlip2", MixerGroup.None, 0.4f, 0f,
					new AudioParams.Pitch(Mathf.Min(0.8f + SaveData.Data.deck.Cards.Count * 0.025f, 1.3f)), null,
					null, null, false);
				// Realtime waits keep the fill moving even when the time scale is zero.
				yield return new WaitForSecondsRealtime(0.075f);
			}

			p03Anim.Play("fade_out", 0, 0f);
			// Waits out the rest of the half second since start; if the fill took longer, the
			// delay is negative and the wait ends at once.
			yield return new WaitForSecondsRealtime(startTime + 0.5f - Time.unscaledTime);
			p03FacePanel.SetActive(false);
			Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
			PauseMenu.pausingDisabled = false;
			menu.enabled = true;
		}
		
		private void OnCardPressed(PixelSelectableCard card)
		{
			// Copies of this card in the collection that the current deck doesn't use yet; with
			// none left, a negate sound and flash replace the add.
			int availableCopies = this.collection.AvailableCopiesOfCard(card.Info, SaveData.Data.deck.Cards);
			if (availableCopies > 0)
			{
				// Pitch step reuses the 0.05 constant: 0.9 + copies*0.05 capped at 1.2, so 3
				// copies give 1.05.
				AudioController.Instance.PlaySound2D("crushBlip2", MixerGroup.None, 0.4f, 0f, new AudioParams.Pitch(Mathf.Min(0.9f + (float)availableCopies * SCROLLWHEEL_THRESHOLD, 1.2f)), null, null, null, false);
				SaveData.Data.deck.AddCard(card.Info);
				this.UpdatePanelContents();
				return;
			}
			AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.None, 0.2f, 0f, null, new AudioParams.Repetition(0.1f, ""), null, null, false);
			card.Anim.LightNegationEffect();
		}
		
		private void OnNamePanelPressed(CardNamePanel panel)
		{
			int availableCopies = this.collection.AvailableCopiesOfCard(panel.Card, SaveData.Data.deck.Cards);
			AudioController.Instance.PlaySound2D("chipBlip2", MixerGroup.None, 0.4f, 0f, new AudioParams.Pitch(Mathf.Min(0.9f + (float)availableCopies * SCROLLWHEEL_THRESHOLD, 1.2f)), null, null, null, false);
			// Removes the last card in the deck with the panel's name, not necessarily the panel's
			// own CardInfo instance.
			SaveData.Data.deck.RemoveCard(SaveData.Data.deck.Cards.FindLast((x) => x.name == panel.Card.name));
			this.UpdatePanelContents();
		}

		private void ShowDeckIsValid(bool valid)
		{
			// Runs every frame from ManagedUpdate, so the colour and notice follow IsValidGBCDeck
			// immediately.
			cardCountText.SetColor(valid ? GameColors.Instance.nearBlack : GameColors.Instance.darkRed);
			invalidNotificationUI.SetActive(!valid);
		}
		
		private void UpdateScroll()
		{
			// Caps the offset at the number of grouped entries that don't fit; with 10 entries and
			// 7 panels the range is 0 to 3.
			this.currentScroll = Mathf.Clamp(this.currentScroll, 0, this.deckPanelEntries.Count - this.cardPanels.Count);
			this.DisplayDeck(this.deckPanelEntries, this.currentScroll);
			// Re-entering the hovered name panel updates the preview to whichever card has
			// scrolled under the cursor.
			if (Singleton<InteractionCursor>.Instance.CurrentInteractable is CardNamePanel)
			{
				Singleton<InteractionCursor>.Instance.CurrentInteractable.CursorEnter();
			}
			if (this.deckPanelEntries.Count - this.cardPanels.Count <= 0)
			{
				this.scrollBar.SetShown(false);
				return;
			}
			this.scrollBar.SetShown(true);
			// Handle position is offset over maximum: offset 2 of 3 gives about 0.667.
			this.scrollBar.MoveHandleToNormalizedScroll((float)this.currentScroll / (float)(this.deckPanelEntries.Count - this.cardPanels.Count));
		}

		private void OnScrollbarGrabbedAndMoved(float newScroll)
		{
			// Maps the handle back to an offset: 0.5 with 3 hidden entries is 1.5, which
			// RoundToInt turns into 2.
			this.currentScroll = Mathf.RoundToInt((float)(this.deckPanelEntries.Count - this.cardPanels.Count) * newScroll);
			this.UpdateScroll();
		}

		/// <summary>
		/// Entries must be rebuilt before DisplayDeck and UpdateScroll read them; RefreshPage lets
		/// collection cards show the changed copy counts.
		/// </summary>
		private void UpdatePanelContents()
		{
			this.UpdateDeckPanelEntries(SaveData.Data.deck);
			this.DisplayDeck(this.deckPanelEntries, this.currentScroll);
			// Shown as "current/20".
			this.cardCountText.SetText(SaveData.Data.deck.Cards.Count + "/" + MIN_CARDS_PER_DECK);
			this.UpdateScroll();
			clearDeckButton.gameObject.SetActive(SaveData.Data.deck.Cards.Count > 0);
			autoCompleteButton.SetEnabled(SaveData.Data.deck.Cards.Count < MIN_CARDS_PER_DECK);
			collection.RefreshPage();
		}

		private void UpdateDeckPanelEntries(DeckInfo deck)
		{
			// Only names with several copies are recorded, but a single-copy name never appears
			// again, so each name still gets one entry, keyed by its first CardInfo.
			Dictionary<string, int> repeatedNameCounts = new Dictionary<string, int>();
			this.deckPanelEntries.Clear();
			foreach (CardInfo info in deck.Cards)
			{
				if (!repeatedNameCounts.ContainsKey(info.name))
				{
					List<CardInfo> copies = deck.Cards.FindAll((x) => x.name == info.name);
					if (copies.Count > 1)
					{
						repeatedNameCounts.Add(info.name, copies.Count);
					}
					this.deckPanelEntries.Add(info, copies.Count);
				}
			}
		}
		
		private void DisplayDeck(Dictionary<CardInfo, int> deckEntries, int scrollAmount)
		{
			// All panels are hidden first, so panels beyond the last entry stay hidden.
			this.cardPanels.ForEach((x) => x.gameObject.SetActive(false));
			int panelIndex = 0;
			int entriesSeen = 0;
			foreach (KeyValuePair<CardInfo, int> keyValuePair in deckEntries)
			{
				if (panelIndex >= this.cardPanels.Count)
				{
					break;
				}
				entriesSeen++;
				// Skips the first scrollAmount entries; with scroll 2 and 7 panels, entries 3
				// through 9 are shown.
				if (entriesSeen <= scrollAmount)
				{
					continue;
				}
				this.cardPanels[panelIndex].ShowCard(keyValuePair.Key, keyValuePair.Value);
				panelIndex++;
			}
		}

		/// <summary>
		/// Target count in the "n/20" text; auto-complete is enabled only while the deck is below
		/// it.
		/// </summary>
		private const int MIN_CARDS_PER_DECK = 20;

		/// <summary>
		/// Dead zone for the scroll wheel axis; also used as the pitch step per available copy.
		/// </summary>
		private const float SCROLLWHEEL_THRESHOLD = 0.05f;

		[SerializeField]
		private CollectionUI collection;

		[SerializeField]
		private CardPreviewPanel previewPanel;

		[SerializeField]
		private PixelText cardCountText;
		
		[SerializeField]
		private List<CardNamePanel> cardPanels;

		[SerializeField]
		private PixelScrollBar scrollBar;

		[SerializeField]
		private PixelScrollBar descriptionScrollBar;
		
		[SerializeField]
		private GameObject invalidNotificationUI;
		
		[SerializeField]
		private PixelText invalidText;

		[SerializeField]
		private GenericUIButton autoCompleteButton;
		
		[SerializeField]
		private GameObject p03FacePanel;
		
		[SerializeField]
		private GenericUIButton clearDeckButton;
		
		/// <summary>
		/// One entry per distinct card name in the deck, mapped to its copy count.
		/// </summary>
		private Dictionary<CardInfo, int> deckPanelEntries = new Dictionary<CardInfo, int>();
		
		/// <summary>
		/// Number of grouped entries scrolled past the top.
		/// </summary>
		private int currentScroll;
	}
}
