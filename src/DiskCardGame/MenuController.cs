/*
 * Runs the card menu used on the start screen and in pause menus: the player picks a card, drops
 * it on the menu slot, and the card's action runs once it reaches the slot. Selection state moves
 * from OnCardSelected to OnSlotSelected, which moves the selected card into the slot, then to
 * OnCardReachedSlot, which switches on the card's MenuAction to start a scene load, a special
 * screen or an exit. SelectedCard, slottedCard and DoingCardTransition are the shared state.
 * Cancel-type buttons, or clicking the slotted card, run TransitionToDefault, which ends in
 * ResetToDefaultState.
 */
using DiskCardGame;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering.PostProcessing;
using Pixelplacement;
using GBC;

namespace DiskCardGame
{
    public class MenuController : Singleton<MenuController>
    {
        public override bool UpdateWhenPaused => true;

        [SerializeField]
        private bool screenshake = true;

        [SerializeField]
        private SpriteRenderer titleRenderer;
        [SerializeField]
        private Color titleTextColor;
        [SerializeField]
        private Color titleTextLockedColor;
        [SerializeField]
        private PixelText titleText;
        [SerializeField]
        private PixelText titleTextShadow;
        [SerializeField]
        private MenuSlot menuSlot;
        [SerializeField]
        private List<MenuCard> cards;
        [SerializeField]
        private Transform cardRow;
        [SerializeField]
        private GameObject cardLibraryUI;
        [SerializeField]
        private GameObject optionsUI;
        [SerializeField]
        private InteractionCursor cursor;
        [SerializeField]
        private Color slottedBorderColor;
        [SerializeField]
        private Animator menuFadeAnim;

        [SerializeField]
        private bool disablePuttingDownCards;
        private MenuCard slottedCard;
        /// <summary>
        /// Slot x position to return to when leaving a special state; 0 means "not read yet", and
        /// TrySetDefaultSlotPosition fills it from the slot's actual position.
        /// </summary>
        private float defaultSlotPosition = 0f;

        /// <summary>
        /// Slot x position used by the library and options screens; TransitionToSlottedState slides
        /// the slot here.
        /// </summary>
        private const float LIBRARY_SLOT_POSITION = -1.56f;
        /// <summary>
        /// Slot x position used while the deck-building screen is open.
        /// </summary>
        private const float DECK_BUILDING_SLOT_POSITION = -1.65f;

        public bool TransitioningToScene { get; private set; } = false;
        /// <summary>
        /// True while a card or the slot is being tweened; ManagedUpdate ignores cancel input while
        /// it is set, so a half-finished move is not reversed.
        /// </summary>
        public bool DoingCardTransition { get; private set; } = false;
        public MenuCard SelectedCard { get; private set; }
        /// <summary>
        /// A card counts as slotted from the moment OnSlotSelected stores it, before its tween to
        /// the slot finishes.
        /// </summary>
        public bool CardInSlot => slottedCard != null;

        private void Start()
        {
            TrySetDefaultSlotPosition();
        }

        /// <summary>
        /// A new GBC game always loads the intro scene, while continuing loads whatever scene name
        /// the save file holds; the save is read from disk first so that this name is current.
        /// Saving is switched back on afterwards.
        /// </summary>
        public static void LoadGameFromMenu(bool newGameGBC)
        {
            SaveManager.LoadFromFile();

            // New game
            if (newGameGBC)
            {
                LoadingScreenManager.LoadScene("GBC_Intro");
            }
            // Continue
            else
            {
                LoadingScreenManager.LoadScene(SaveManager.SaveFile.currentScene);
            }

            SaveManager.savingDisabled = false;
        }

        /// <summary>
        /// Besides loading the start scene, puts time scale back to 1 and re-enables frame loop
        /// iteration so the start screen runs at normal speed.
        /// </summary>
        public static void ReturnToStartScreen()
        {
            SceneLoader.Load(SceneLoader.StartSceneName);
            Time.timeScale = 1.0f;
            FrameLoopManager.Instance.SetIterationDisabled(false);
            SaveManager.savingDisabled = false;
        }

        /// <summary>
        /// Loud crunches play at 0.6 volume with fixed pitch; quiet ones play at 0.25 with very
        /// small pitch variation. Both pass the same repetition key and 0.1 s value.
        /// </summary>
        public static void PlayMenuCrunchSound(bool loud = false)
        {
            if (loud)
            {
                AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.6f, 0f, null, new AudioParams.Repetition(0.1f, "menucrunch"));
            }
            else
            {
                AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.25f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), new AudioParams.Repetition(0.1f, "menucrunch"));
            }
        }

        public override void ManagedUpdate()
        {
            // Back, Menu and AltMenu all act like clicking the slotted card again: since that card
            // is marked Slotted, OnCardSelected sends it back with TransitionToDefault.
            if (CardInSlot && !DoingCardTransition)
            {
                if (InputButtons.GetButtonDown(Button.Cancel) || InputButtons.GetButtonDown(Button.Menu) || InputButtons.GetButtonDown(Button.AltMenu))
                {
                    OnCardSelected(slottedCard);
                }
            }
        }

        /// <summary>
        /// Hides and disables every card, then slides them in one by one from 5 units to the right,
        /// and only enables input once all have landed. With three cards, the last starts at 0.30
        /// s, its 0.5 s tween ends at 0.80 s, and input turns on at 0.30 + 0.15 + 0.35 = 0.80 s.
        /// </summary>
        public IEnumerator TweenInCards()
        {
            cards.ForEach((MenuCard x) =>
            {
                x.SetEnabled(false);
                x.enabled = false;
                x.gameObject.SetActive(false);
            });

            foreach (MenuCard menuCard in cards)
            {
                // Stored as a Component and used only for its transform and GameObject.
                Component card = menuCard;
                PlayMenuCrunchSound(false);
                card.gameObject.SetActive(true);
                Vector3 pos = card.transform.localPosition;
                // Start position is computed from the card's current spot, so the tween ends
                // exactly where the card was laid out.
                card.transform.localPosition = pos + Vector3.right * 5f;
                Tween.LocalPosition(card.transform, pos, 0.5f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
                yield return new WaitForSeconds(0.15f);
            }
            yield return new WaitForSeconds(0.35f);
            cards.ForEach((MenuCard x) =>
            {
                x.SetEnabled(true);
                x.enabled = true;
            });
            yield break;
        }

        /// <summary>
        /// Slots a card with no animation: selects it, snaps it into the slot and highlights the
        /// slot. The default slot position is read first, so this works even when it is called
        /// before Start has run.
        /// </summary>
        public void PlayMenuCardImmediate(MenuCard card)
        {
            TrySetDefaultSlotPosition();
            OnCardSelected(card);
            OnSlotSelected(true);
            menuSlot.SetHighlighted(true);
        }

        /// <summary>
        /// Function used with UnityEvent on the menu slot. Called on releasing the cursor button while the cursor is over the slot.
        /// </summary>
        public void OnSlotSelected(bool skipTween = false)
        {
            // Only run this logic if we're not just unpausing
            if (PauseMenu.instance == null || !PauseMenu.instance.Unpausing)
            {
                // The slot is disabled and all cards turned off while a card sits in the slot;
                // TransitionToSlottedState later re-enables only the slotted card so it can be
                // clicked to go back.
                menuSlot.SetEnabled(false);
                menuSlot.SetFlashing(false);
                cursor.DefaultCursorType = CursorType.Default;

                SetCardsEnabled(false);
                // Records the card as slotted right away, so CardInSlot is true during the tween.
                slottedCard = SelectedCard;

                if (skipTween)
                {
                    // Snapping skips the tween, so OnCardReachedSlot runs in this same call and
                    // DoingCardTransition is never set.
                    SelectedCard.transform.position = menuSlot.transform.position;
                    OnCardReachedSlot(SelectedCard, true);
                }
                else
                {
                    DoingCardTransition = true;
                    // The completion callback reads SelectedCard when the 0.2 s tween ends, not
                    // when it starts.
                    Tween.Position(SelectedCard.transform, menuSlot.transform.position, 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate ()
                    {
                        OnCardReachedSlot(SelectedCard);
                    }, false);
                }
            }
        }

        /// <summary>
        /// Handles card clicks, and also null when the player clicks empty space. A slotted card
        /// goes back to the row. Otherwise the old selection is cleared, a locked card only
        /// glitches the screen, and an unlocked one becomes the selection. SelectedCard is stored
        /// even when locked, but the slot is only enabled and flashing for an unlocked card.
        /// </summary>
        public void OnCardSelected(MenuCard card)
        {
            // Clicking on a card that's already slotted, transition back to default
            if (card != null && card.Slotted)
            {
                StartCoroutine(TransitionToDefault());
            }
            else
            {
                // Deselect currently selected card
                if (SelectedCard != null)
                {
                    SelectedCard.SetSelected(false);
                }

                // New card that can be selected
                if (card != null)
                {
                    // Locked, play glitch effect
                    if (card.Locked)
                    {
                        AudioController.Instance.PlaySound2D("glitch", MixerGroup.None, 1f);
                        Singleton<CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.15f);
                    }
                    // Not locked, normal sound and highlight it
                    else
                    {
                        PlayMenuCrunchSound(false);
                        card.SetSelected(true);
                        cursor.DefaultCursorType = CursorType.Place;
                    }
                }
                // Just entered a spot with nothing selected or locked, set cursor to default
                else
                {
                    cursor.DefaultCursorType = CursorType.Default;
                }

                // Only make the slot enabled if there's a card selected (so it can be interacted with)
                bool slotEnabled = card != null && !card.Locked;
                menuSlot.SetEnabled(slotEnabled);
                menuSlot.SetFlashing(slotEnabled, false);
                if (!slotEnabled)
                {
                    // Turns off a highlight left over from the cursor being over the slot when the
                    // selection is removed.
                    menuSlot.SetHighlighted(false);
                }

                SelectedCard = card;
            }
        }

        /// <summary>
        /// Hovering previews the title of an unslotted card; leaving it goes back to the selected
        /// card's title, or leaves the last title shown if nothing is selected.
        /// </summary>
        public void OnCardCursorEntered(MenuCard card)
        {
            if (!card.Slotted)
            {
                DisplayMenuCardTitle(card);
            }
        }

        public void OnCardCursorExited(MenuCard card)
        {
            if (!card.Slotted && SelectedCard != null)
            {
                DisplayMenuCardTitle(SelectedCard);
            }
        }

        public override void ManagedLateUpdate()
        {
            // Put down selected cards
            if (SelectedCard != null && !disablePuttingDownCards &&
                InputButtons.GetButtonDown(Button.Select) && slottedCard == null && cursor.CurrentInteractable != menuSlot)
            {
                OnCardSelected(null);
            }
        }

        /// <summary>
        /// Returns card and menu slot to default places.
        /// </summary>
        public void ResetToDefaultState()
        {
            if (CardInSlot)
            {
                slottedCard.Unslot();
                slottedCard.transform.parent = cardRow;
            }
            EndSpecialStates();
            menuSlot.transform.localPosition = new Vector2(defaultSlotPosition, menuSlot.transform.localPosition.y);
            foreach (MenuCard card in cards)
            {
                card.transform.localPosition = card.StartPosition;
            }

            slottedCard = null;
            SetCardsEnabled(true);
            OnCardSelected(null);
            menuSlot.SetHighlighted(false);
        }

        // Functions specific to transitions and states

        private void OnCardReachedSlot(MenuCard card, bool skipTween = false)
        {
            // Cleared before the null check so a missing card or slot cannot leave the controller
            // stuck in a transition.
            DoingCardTransition = false;

            // Important to parent the card to the slot when the tween ends so that it can tween back later
            if (card == null || menuSlot == null)
            {
                return;
            }
            // Parenting to the slot makes the card follow the slot when TransitionToSlottedState
            // slides it sideways.
            card.transform.parent = menuSlot.transform;
            card.SetBorderColor(slottedBorderColor);
            AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.6f);

            switch (card.MenuAction)
            {
                case MenuAction.NewGame:
                    {
                        // Show extra prompt if save file already exists
                        if (StoryEventsData.EventCompleted(StoryEvent.StartScreenNewGameUsed))
                        {
                            string yesText = "Yes. Erase save.";
                            string noText = "No. Keep save.";
                            // These four languages get the shorter Yes/No labels instead of the
                            // longer English phrases.
                            if (Localization.CurrentLanguage == Language.Spanish || Localization.CurrentLanguage == Language.French || Localization.CurrentLanguage == Language.BrazilianPortuguese || Localization.CurrentLanguage == Language.Italian)
                            {
                                yesText = "Yes";
                                noText = "No";
                            }

                            Shake(0.01f, 0.25f);
                            StartCoroutine(TextBox.Instance.ShowUntilInput(
                                "Erase save data and start New Game?", TextBox.Style.Neutral, null, TextBox.ScreenPosition.OppositeOfPlayer, 0f, true, false,
                                new TextBox.Prompt(yesText, noText, delegate (int choice)
                                {
                                    // Choice 0 is the first option (yesText), which erases the
                                    // save and starts the game; the other option shakes the screen
                                    // and puts the card back with no animation.
                                    if (choice == 0)
                                    {
                                        OnStartGameCardReachedSlot();
                                    }
                                    else
                                    {
                                        Shake(0.01f, 0.25f);
                                        ResetToDefaultState();
                                    }
                                })));
                        }
                        // Don't show the prompt, just start the game
                        else
                        {
                            OnStartGameCardReachedSlot();
                        }
                        break;
                    }
                case MenuAction.Continue:
                    // Continue and New Game share the same path; TransitionToGame later decides
                    // which by reading SelectedCard's MenuAction.
                    OnStartGameCardReachedSlot();
                    break;
                case MenuAction.Options:
                    Shake(0.01f, 0.25f);
                    // Options reuses the library slot position.
                    StartCoroutine(TransitionToOptions(card));
                    break;
                case MenuAction.Credits:
                    Shake(0.01f, 0.25f);
                    StartCoroutine(TransitionToCredits(card));
                    break;
                case MenuAction.Library:
                    Shake(0.01f, 0.25f);
                    StartCoroutine(TransitionToLibrary(card));
                    break;
                case MenuAction.EditDeck:
                    Shake(0.01f, 0.25f);
                    // skipTween is passed through only for deck building, so PlayMenuCardImmediate
                    // can open that screen with no animation.
                    StartCoroutine(TransitionToDeckBuilding(card, skipTween));
                    break;
                case MenuAction.ReturnToStartMenu:
                    Shake(0.01f, 0.25f);
                    StartCoroutine(TransitionToStartMenu());
                    break;
                case MenuAction.Quit:
                    Shake(0.01f, 0.25f);
                    // Quit and Concede both wait 0.4 s after the shake before acting; Concede
                    // unpauses and then flags the player as having surrendered.
                    CustomCoroutine.WaitThenExecute(0.4f, delegate ()
                    {
                        Application.Quit();
                    }, true);
                    break;
                case MenuAction.Concede:
                    Shake(0.01f, 0.25f);
                    CustomCoroutine.WaitThenExecute(0.4f, delegate ()
                    {
                        PauseMenu.instance.UnPause();
                        Singleton<TurnManager>.Instance.PlayerSurrendered = true;
                    }, true);
                    break;
                default: break;
            }
        }

        private void OnStartGameCardReachedSlot()
        {
            Shake(0.015f, 0.3f);
            StartCoroutine(TransitionToGame());
        }

        /// <summary>
        /// With screenshake off, the shake is passed to a GBCPauseMenu parent if one exists;
        /// without such a parent nothing happens.
        /// </summary>
        private void Shake(float intensity, float duration)
        {
            if (screenshake)
            {
                Singleton<CameraEffects>.Instance.Shake(intensity, duration);
            }
            else
            {
                GBCPauseMenu menu = GetComponentInParent<GBCPauseMenu>();
                if (menu != null)
                {
                    menu.OnMenuControllerShake();
                }
            }
        }

        /// <summary>
        /// Sets both the card's own enabled state and the MonoBehaviour enabled flag, so both stay
        /// in step.
        /// </summary>
        private void SetCardsEnabled(bool cardsEnabled)
        {
            foreach (MenuCard card in cards)
            {
                card.SetEnabled(cardsEnabled);
                card.enabled = cardsEnabled;
            }
        }

        private void EndSpecialStates()
        {
            // Checked before the UIs are turned off, because activeSelf must still be true.
            // Leaving the library or deck screen with a valid GBC deck marks deck modification as
            // learned.
            if (cardLibraryUI.activeSelf && SaveData.Data.deck.IsValidGBCDeck())
            {
                ProgressionData.SetMechanicLearned(MechanicsConcept.GBCModifyDeck);
            }
            optionsUI.SetActive(false);
            cardLibraryUI.SetActive(false);
        }

        // Transition states/sequences

        private IEnumerator TransitionToDefault()
        {
            if (CardInSlot)
            {
                // Unslot runs before EndSpecialStates and the tweens; the card is reparented only
                // after the slot has moved, so it does not travel with the slot.
                slottedCard.Unslot();
            }

            EndSpecialStates();

            AudioController.Instance.PlaySound2D("chipDelay_3", MixerGroup.None, 0.6f);
            PlayMenuCrunchSound(true);
            Tween.LocalPosition(menuSlot.transform, new Vector2(defaultSlotPosition, menuSlot.transform.localPosition.y), 0.125f, 0f, Tween.EaseInOut);
            yield return new WaitForSecondsRealtime(0.125f);

            if (CardInSlot)
            {
                slottedCard.transform.parent = cardRow;
                Tween.LocalPosition(slottedCard.transform, slottedCard.StartPosition, 0.125f, 0f, Tween.EaseOut);
                yield return new WaitForSecondsRealtime(0.125f);
            }

            ResetToDefaultState();
            yield break;
        }

        /// <summary>
        /// Marks the scene switch, waits 0.75 s, fades the music and camera over another 0.75 s,
        /// then loads. The new-game flag comes from the selected card, so this covers both New Game
        /// and Continue.
        /// </summary>
        private IEnumerator TransitionToGame()
        {
            TransitioningToScene = true;
            yield return new WaitForSecondsRealtime(0.75f);

            AudioController.Instance.FadeOutLoop(0.75f);

            Singleton<CameraEffects>.Instance.FadeOut();
            yield return new WaitForSecondsRealtime(0.75f);

            LoadGameFromMenu(SelectedCard.MenuAction == MenuAction.NewGame);
            yield break;
        }

        private IEnumerator TransitionToStartMenu()
        {
            TransitioningToScene = true;
            yield return new WaitForSecondsRealtime(0.75f);

            Singleton<CameraEffects>.Instance.FadeOut();
            // override start screen fading
            if (UIManager.Instance != null)
            {
                // Forces the start-screen fade to full at once rather than letting it play out.
                UIManager.Instance.Effects.GetEffect<StaggeredFadeEffect>().SetIntensity(1f, 0f);
            }
            if (menuFadeAnim != null)
            {
                menuFadeAnim.Play("fade_out");
            }
            yield return new WaitForSecondsRealtime(0.75f);

            // Setting this static flag makes the reloaded start screen skip its intro sequence and
            // only fade in.
            StartScreenController.startedGame = true;
            ReturnToStartScreen();
            yield break;
        }

        private IEnumerator TransitionToOptions(MenuCard optionsCard)
        {
            // The flag blocks cancel input during the slide and is cleared before the options UI
            // appears.
            DoingCardTransition = true;
            yield return TransitionToSlottedState(optionsCard, LIBRARY_SLOT_POSITION);
            DoingCardTransition = false;
            optionsUI.SetActive(true);
            DisplayMenuCardTitle(null);
            yield break;
        }

        private IEnumerator TransitionToCredits(MenuCard creditsCard)
        {
            // Uses scaled-time waits, unlike the other transitions, and leaves via a scene load
            // rather than returning to the default state.
            yield return new WaitForSeconds(0.2f);

            Singleton<VideoCameraRig>.Instance.PlayCameraAnim("shutoff");
            AudioController.Instance.StopLoop();
            yield return new WaitForSeconds(0.1f);

            AudioController.Instance.SetLoopAndPlay("static", 0, true, true);
            AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
            AudioController.Instance.FadeInLoop(0.1f, 0.33f);
            SceneLoader.Load("MenuCredits");
        }

        private IEnumerator TransitionToLibrary(MenuCard libraryCard)
        {
            yield return TransitionToSlottedState(libraryCard, LIBRARY_SLOT_POSITION);
            cardLibraryUI.SetActive(true);
            DisplayMenuCardTitle(null);
            yield break;
        }

        private IEnumerator TransitionToDeckBuilding(MenuCard deckBuildingCard, bool skipTween = false)
        {
            // When snapping, the deck UI is shown before the slot moves; when animating, it
            // appears only after the slot has finished sliding.
            if (skipTween)
            {
                ActivateDeckBuildingUI();
                yield return TransitionToSlottedState(deckBuildingCard, DECK_BUILDING_SLOT_POSITION, true);
            }
            else
            {
                yield return TransitionToSlottedState(deckBuildingCard, DECK_BUILDING_SLOT_POSITION);
                ActivateDeckBuildingUI();
            }
        }

        private void ActivateDeckBuildingUI()
        {
            cardLibraryUI.SetActive(true);
            cardLibraryUI.GetComponent<DeckBuildingUI>().Initialize();
            DisplayMenuCardTitle(null);
        }

        /// <summary>
        /// Moves the slot to slotXPos at the slot's current height, either at once or after a 0.25
        /// s pause plus a 0.25 s tween (0.5 s in total). It then re-enables the slotted card and
        /// marks it Slotted, which makes the next click or cancel send it back.
        /// </summary>
        private IEnumerator TransitionToSlottedState(MenuCard card, float slotXPos, bool skipTween = false)
        {
            var destinationPos = new Vector2(slotXPos, menuSlot.transform.localPosition.y);
            if (skipTween)
            {
                menuSlot.transform.localPosition = destinationPos;
            }
            else
            {
                yield return new WaitForSecondsRealtime(0.25f);
                Tween.LocalPosition(menuSlot.transform, destinationPos, 0.25f, 0f, Tween.EaseInOut);
                yield return new WaitForSecondsRealtime(0.25f);
            }
            card.SetEnabled(true);
            card.Slotted = true;
            PlayMenuCrunchSound(true);
            yield break;
        }

        /// <summary>
        /// English shows the card's title sprite; other languages hide the sprite and show
        /// translated text instead. For example, a translation of "options" becomes "- OPTIONS -".
        /// The locked colour is applied to the main text only, not the shadow. Passing null clears
        /// both the sprite and the text.
        /// </summary>
        private void DisplayMenuCardTitle(MenuCard card)
        {
            titleRenderer.sprite = null;

            if (card != null)
            {
                bool english = Localization.CurrentLanguage == Language.English;

                titleText.gameObject.SetActive(!english);
                titleTextShadow.gameObject.SetActive(!english);

                if (english)
                {
                    // Using sprites for English
                    titleRenderer.sprite = card.TitleSprite;
                }
                else
                {
                    string translated;
                    // A localization ID takes priority; the card's plain title text is translated
                    // only when no ID is set.
                    if (!string.IsNullOrEmpty(card.TitleLocId))
                    {
                        translated = Localization.TranslateWithID(card.TitleLocId);
                    }
                    else
                    {
                        translated = Localization.Translate(card.TitleText);
                    }

                    string title = "- " + translated.ToUpperInvariant() + " -";
                    titleText.SetText(title);
                    titleTextShadow.SetText(title);

                    titleText.SetColor(card.Locked ? titleTextLockedColor : titleTextColor);
                }
            }
            else
            {
                titleText.gameObject.SetActive(false);
                titleTextShadow.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reads the slot's x only while the stored value is still 0. A slot actually placed at x =
        /// 0 is therefore re-read on each call.
        /// </summary>
        private void TrySetDefaultSlotPosition()
        {
            // Set default slot position once
            if (defaultSlotPosition == 0f)
            {
                defaultSlotPosition = menuSlot.transform.localPosition.x;
            }
        }
    }
}
