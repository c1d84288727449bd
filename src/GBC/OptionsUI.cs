/*
 * Drives a tabbed options screen. Start wires each slider, field, toggle and button to a handler,
 * fills the language, resolution and quality lists, then shows the stored values. Most handlers
 * write straight into GameOptions.Options and push the change to audio, shaders or the application
 * at once. Resolution, quality and fullscreen only raise videoOptionsChanged, and
 * ApplyVideoOptions applies them later. Pending video changes are applied when the apply button is
 * pressed, when a tab is selected and when the panel is disabled; disabling also saves the
 * options. Setting a new language, or finishing the reset-save confirmations, sends the player
 * back to the start screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace GBC
{
	public class OptionsUI : TabbedUIPanel 
    {
        /// <summary>
        /// The label's translated text is captured first, because the dialogue speed demo later
        /// overwrites that label and StopDialogueSpeedDemo restores it from dialogueSpeedText.
        /// OnTabSelected(0) opens the first tab group before any handler is subscribed.
        /// </summary>
        private void Start()
        {
            this.dialogueSpeedText = Localization.Translate(this.dialogueSpeedLabel.Text);
            this.OnTabSelected(0);

            this.dialogueSpeedSlider.valueChanged += this.OnDialogueSpeedChanged;
            this.languageField.valueChanged += this.OnLanguageChanged;
            this.flickeringToggle.valueChanged += this.OnFlickeringToggled;
            this.screenshakeToggle.valueChanged += this.OnScreenshakeToggled;
            this.resolutionField.valueChanged += this.OnResolutionChanged;
            this.noiseToggle.valueChanged += this.OnNoiseToggled;
            this.fullscreenToggle.valueChanged += this.OnFullscreenToggled;
            this.gammaSlider.valueChanged += this.OnGammaChanged;
            this.qualityField.valueChanged += this.OnQualityChanged;
            this.masterVolumeSlider.valueChanged += this.OnMasterVolumeChanged;
            this.musicVolumeSlider.valueChanged += this.OnMusicVolumeChanged;
            this.soundVolumeSlider.valueChanged += this.OnSoundVolumeChanged;
            this.runInBackgroundToggle.valueChanged += this.OnRunInBackgroundToggled;
            // The reset button reacts when the cursor selection ends, while the apply and
            // set-language buttons react when it starts.
            this.resetSaveDataButton.CursorSelectEnded += (MainInputInteractable i) =>
            {
                this.OnResetSaveButtonPressed();
            };
            this.applyGraphicsButton.CursorSelectStarted += (MainInputInteractable i) =>
            {
                this.OnApplyGraphicsButtonPressed();
            };
            this.setLanguageButton.CursorSelectStarted += (MainInputInteractable i) =>
            {
                this.OnSetLanguageButtonPressed();
            };
            this.InitializeLanguageField();
            // The set-language button is hidden after the field is filled, whatever that setup
            // left it as; OnLanguageChanged shows it only while the chosen language differs from
            // the current one.
            this.setLanguageButton.gameObject.SetActive(false);

            this.InitializeResolutionField();
            // Entries are given in the order Low, Medium, High, and the field index is passed
            // directly to QualitySettings.SetQualityLevel and read back from GetQualityLevel, so
            // the project's quality levels have to line up with these three entries.
            this.qualityField.AssignTextItems((new List<string>
            {
                Localization.Translate("Low"),
                Localization.Translate("Medium"),
                Localization.Translate("High")
            }));

            // Runs last so the controls show GameOptions and the live screen state after every
            // list has been filled.
            this.SyncControlsWithOptions();
        }

        /// <summary>
        /// Leaving the panel clears the reset confirmation, applies pending video changes, saves
        /// all options and ends any running dialogue demo, which restores the label.
        /// </summary>
        private void OnDisable()
        {
            this.ResetResetSaveButton();
            this.ApplyAndSave();
            this.StopDialogueSpeedDemo();
        }

        private void ApplyAndSave()
        {
            this.ApplyVideoOptions();
            GameOptions.SaveOptions();
        }

        private void ApplyVideoOptions()
        {
            // Only the resolution, quality and fullscreen handlers set this flag, so with nothing
            // pending the call does nothing. The resolution field's index selects from
            // availableResolutions, which InitializeResolutionField filled in the same order as
            // the field's text items.
            if (this.videoOptionsChanged)
            {
                int width = this.availableResolutions[this.resolutionField.Value].width;
                int height = this.availableResolutions[this.resolutionField.Value].height;
                Screen.SetResolution(width, height, this.fullscreenToggle.Value);
                QualitySettings.SetQualityLevel(this.qualityField.Value);
                this.videoOptionsChanged = false;
            }
        }

        private void SyncControlsWithOptions()
        {
            // The slider shows the stored dialogue speed plus one, and OnDialogueSpeedChanged
            // subtracts one again, e.g. a stored 0 shows as 1. Flickering and screenshake are
            // stored as 'disabled' flags, so their toggles show the negation.
            this.dialogueSpeedSlider.ShowValue(GameOptions.Options.dialogueSpeed + 1, true);
            this.noiseToggle.ShowToggled(GameOptions.Options.noiseEnabled);
            this.flickeringToggle.ShowToggled(!GameOptions.Options.flickeringDisabled);
            this.screenshakeToggle.ShowToggled(!GameOptions.Options.screenshakeDisabled);
            // Fullscreen and quality are read from the live Screen and QualitySettings, not from
            // GameOptions.
            this.fullscreenToggle.ShowToggled(Screen.fullScreen);
            this.qualityField.ShowValue(QualitySettings.GetQualityLevel(), true);
            this.gammaSlider.ShowValue(GameOptions.Options.gamma, true);
            this.masterVolumeSlider.ShowValue(GameOptions.Options.masterVolume, true);
            this.musicVolumeSlider.ShowValue(GameOptions.Options.musicVolume, true);
            this.soundVolumeSlider.ShowValue(GameOptions.Options.soundVolume, true);
            this.runInBackgroundToggle.ShowToggled(GameOptions.Options.runInBackground);
        }

        /// <summary>
        /// Keeps one entry per width and height from Screen.resolutions. For each entry not already
        /// marked, every other entry of the same size but a different refresh rate is marked, so
        /// the first-listed refresh rate of each size survives; e.g. 1920x1080 at 60 and at 144 Hz
        /// keeps only whichever comes first. Sizes under 450 pixels high are then dropped.
        /// </summary>
        private void InitializeResolutionField()
        {
            this.availableResolutions.AddRange(Screen.resolutions);
            List<Resolution> duplicateResolutions = new List<Resolution>();
            foreach (Resolution resolution in this.availableResolutions)
            {
                if (!duplicateResolutions.Contains(resolution))
                {
                    duplicateResolutions.AddRange(this.availableResolutions.FindAll(delegate(Resolution x)
                    {
                        return x.refreshRate != resolution.refreshRate && x.width == resolution.width && x.height == resolution.height;
                    }));
                }
            }
            this.availableResolutions.RemoveAll((Resolution x) => duplicateResolutions.Contains(x));
            this.availableResolutions.RemoveAll((Resolution x) => x.height < 450);
            // Find returns a default Resolution with zero width and height when the current screen
            // size is not in the list, and the field then starts at index 0.
            Resolution currentResolution = this.availableResolutions.Find((Resolution x) => Screen.width == x.width && Screen.height == x.height);
            int currentResolutionIndex = 0;
            if (currentResolution.width > 0 && currentResolution.height > 0)
            {
                currentResolutionIndex = this.availableResolutions.IndexOf(currentResolution);
            }
            List<string> resolutionStrings = new List<string>();
            this.availableResolutions.ForEach(delegate(Resolution x)
            {
                // Each text item sits at the same index as its resolution in availableResolutions,
                // which ApplyVideoOptions relies on.
                resolutionStrings.Add(x.width + " x " + x.height);
            });
            this.resolutionField.AssignTextItems(resolutionStrings);
            this.resolutionField.ShowValue(currentResolutionIndex, true);
        }

        private void InitializeLanguageField()
        {
            // The field's indices are used as Language enum values here and in the language
            // handlers, so NAMES must be ordered like that enum.
            this.languageField.AssignTextItems(new List<string>(LocalizedLanguageNames.NAMES));
            this.languageField.ShowValue((int)Localization.CurrentLanguage, true);
        }

        /// <summary>
        /// Applies the chosen language, then disables the button and the interaction cursor so
        /// nothing else can be pressed during the 0.1 second wait before returning to the start
        /// screen, where startedGame is cleared.
        /// </summary>
        private void OnSetLanguageButtonPressed()
        {
            Localization.CurrentLanguage = (Language)this.languageField.Value;
            this.setLanguageButton.SetEnabled(false);
            global::Singleton<InteractionCursor>.Instance.SetEnabled(false);
            CustomCoroutine.WaitThenExecute(0.1f, delegate()
            {
                MenuController.ReturnToStartScreen();
                StartScreenController.startedGame = false;
            }, true);
        }

        private void OnDialogueSpeedChanged(int newValue)
        {
            // Removes the display offset of one added in SyncControlsWithOptions, then restarts
            // the demo so it plays at the new speed.
            GameOptions.Options.dialogueSpeed = newValue - 1;
            this.StopDialogueSpeedDemo();
            this.demoDialogueSpeedCoroutine = base.StartCoroutine(this.DemoDialogueSpeed());
        }

        /// <summary>
        /// StopCoroutine only runs when a demo was started, but the label text is restored either
        /// way, since a stopped demo may have left it empty or partly typed.
        /// </summary>
        private void StopDialogueSpeedDemo()
        {
            if (this.demoDialogueSpeedCoroutine != null)
            {
                base.StopCoroutine(this.demoDialogueSpeedCoroutine);
            }
            this.dialogueSpeedLabel.SetText(this.dialogueSpeedText, false);
        }

        private void OnResetSaveButtonPressed()
        {
            MenuController.PlayMenuCrunchSound(true);
            // Each press advances the confirmation text: 1 shows 'REALLY RESET IT', 2 'ALL OF IT',
            // 3 'ARE YOU SURE'. The fourth press makes the index 4, which shows the default text
            // again and triggers the reset.
            this.resetSaveButtonMessageIndex++;
            this.UpdateResetSaveButtonText();
            if (this.resetSaveButtonMessageIndex > 3)
            {
                // Any finale deletion window object is destroyed first. The button and cursor are
                // then disabled, and after 0.1 seconds a new save file is created and the game
                // returns to the start screen.
                if (FinaleDeletionWindowManager.instance != null)
                {
                    UnityEngine.Object.Destroy(FinaleDeletionWindowManager.instance.gameObject);
                }
                this.resetSaveDataButton.SetEnabled(false);
                global::Singleton<InteractionCursor>.Instance.SetEnabled(false);
                CustomCoroutine.WaitThenExecute(0.1f, delegate()
                {
                    SaveManager.CreateNewSaveFile();
                    MenuController.ReturnToStartScreen();
                    StartScreenController.startedGame = false;
                }, true);
            }
        }

        /// <summary>
        /// Called on tab change and on disable, so the confirmation sequence starts again from zero
        /// whenever the player leaves it.
        /// </summary>
        private void ResetResetSaveButton()
        {
            this.resetSaveButtonMessageIndex = 0;
            this.UpdateResetSaveButtonText();
        }

        private void UpdateResetSaveButtonText()
        {
            // Index 0 and any value above 3 fall through to the default text; the chosen English
            // text is translated before it is shown.
            string buttonText = "RESET SAVE DATA";
            switch (this.resetSaveButtonMessageIndex)
            {
                case 1:
                    buttonText = "REALLY RESET IT";
                    break;
                case 2:
                    buttonText = "ALL OF IT";
                    break;
                case 3:
                    buttonText = "ARE YOU SURE";
                    break;
            }
            this.resetSaveText.SetText(Localization.Translate(buttonText), false);
        }

        private void OnApplyGraphicsButtonPressed()
        {
            // Applies pending video changes at once, then plays the feedback sounds even when
            // nothing was pending.
            this.ApplyVideoOptions();
            MenuController.PlayMenuCrunchSound(true);
            AudioController.Instance.PlaySound2D("chipDelay_1", MixerGroup.None, 0.6f, 0f, null, null, null, null, false);
        }

        private void OnResolutionChanged(int newValue)
        {
            this.videoOptionsChanged = true;
        }

        private void OnLanguageChanged(int newValue)
        {
            // Choosing a language only previews it. The set button appears when the choice differs
            // from the current language, and the fonts of the field and the button switch to the
            // chosen language so its name and button text can be drawn. The language becomes
            // active only in OnSetLanguageButtonPressed.
            this.setLanguageButton.gameObject.SetActive(newValue != (int)Localization.CurrentLanguage);
            foreach (LocalizeFont fieldFont in this.languageField.GetComponentsInChildren<LocalizeFont>())
            {
                fieldFont.ChangeFontForLanguage((Language)newValue);
            }
            foreach (LocalizeFont buttonFont in this.languageButtonText.GetComponentsInChildren<LocalizeFont>())
            {
                buttonFont.ChangeFontForLanguage((Language)newValue);
            }
            this.languageButtonText.SetText(LocalizedLanguageNames.SET_LANGUAGE_BUTTON_TEXT[newValue], false);
        }

        private void OnFlickeringToggled(bool on)
        {
            // The toggle means flickering is on, while the option stores the opposite. The shader
            // global is set to 1 when flickering is allowed and 0 when it is disabled.
            GameOptions.Options.flickeringDisabled = !on;
            Shader.SetGlobalInt("_GlobalFlickerOption", GameOptions.Options.flickeringDisabled ? 0 : 1);
        }

        private void OnScreenshakeToggled(bool on)
        {
            GameOptions.Options.screenshakeDisabled = !on;
        }

        private void OnQualityChanged(int newValue)
        {
            this.videoOptionsChanged = true;
        }

        private void OnNoiseToggled(bool on)
        {
            GameOptions.Options.noiseEnabled = on;
        }

        private void OnFullscreenToggled(bool on)
        {
            this.videoOptionsChanged = true;
        }

        /// <summary>
        /// The slider value is stored as is and passed to the gamma camera divided by 6, e.g. 3
        /// becomes 0.5. Without a gamma camera only the stored value changes.
        /// </summary>
        private void OnGammaChanged(int value)
        {
            GameOptions.Options.gamma = value;
            if (GammaCamera.instance != null)
            {
                GammaCamera.instance.SetGamma((float)value / 6f);
            }
        }

        /// <summary>
        /// Each volume handler stores the raw slider value, then asks the AudioController to update
        /// the matching volume.
        /// </summary>
        private void OnMasterVolumeChanged(int newValue)
        {
            GameOptions.Options.masterVolume = newValue;
            AudioController.UpdateMasterVolume();
        }

        private void OnMusicVolumeChanged(int newValue)
        {
            GameOptions.Options.musicVolume = newValue;
            AudioController.Instance.UpdateMasterBGMVolume();
        }

        private void OnSoundVolumeChanged(int newValue)
        {
            GameOptions.Options.soundVolume = newValue;
            AudioController.Instance.UpdateMasterSFXVolume();
        }

        /// <summary>
        /// The stored option and the live Application setting change together.
        /// </summary>
        private void OnRunInBackgroundToggled(bool on)
        {
            GameOptions.Options.runInBackground = on;
            Application.runInBackground = on;
        }

        /// <summary>
        /// Types the captured label text one character at a time, waiting 0.075 seconds scaled by
        /// GameOptions.DialogueTextSpeed before each one, so the preview runs at the chosen speed.
        /// Each non-space character plays a blip and flips the slider's increment sprites between
        /// the open and closed mouth.
        /// </summary>
        private IEnumerator DemoDialogueSpeed()
        {
            yield return new WaitForSecondsRealtime(0.1f);
            string typedText = "";
            this.dialogueSpeedLabel.SetText(typedText, false);
            for (int i = 0; i < this.dialogueSpeedText.Length; i++)
            {
                yield return new WaitForSecondsRealtime(0.075f * GameOptions.DialogueTextSpeed);
                typedText += this.dialogueSpeedText[i];
                this.dialogueSpeedLabel.SetText(typedText, false);
                if (this.dialogueSpeedText[i] != ' ')
                {
                    AudioController.Instance.PlaySound2D("chipBlip5", MixerGroup.None, 0.65f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), new AudioParams.Repetition(0.05f, ""), null, null, false);
                    this.dialogueMouthOpen = !this.dialogueMouthOpen;
                    this.dialogueSpeedSlider.SetSpriteOfIncrements(this.dialogueMouthOpen ? this.dialogueOpenMouth : this.dialogueClosedMouth, true);
                }
            }
            // The demo ends on the open-mouth sprite, the same as its starting state; when the
            // last flip left the mouth closed, it opens after one more delay.
            if (!this.dialogueMouthOpen)
            {
                yield return new WaitForSecondsRealtime(0.075f * GameOptions.DialogueTextSpeed);
                this.dialogueSpeedSlider.SetSpriteOfIncrements(this.dialogueOpenMouth, true);
            }
            yield break;
        }

        /// <summary>
        /// Shows only the selected tab group, so tabIndex must be a valid index into tabGroups.
        /// Switching tabs also resets the reset-save confirmation, applies pending video changes
        /// and stops the dialogue demo.
        /// </summary>
        protected override void OnTabSelected(int tabIndex)
        {
            using (List<GameObject>.Enumerator enumerator = this.tabGroups.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GameObject tabGroup = enumerator.Current;
                    tabGroup.SetActive(false);
                }
            }
            this.tabGroups[tabIndex].SetActive(true);
            this.ResetResetSaveButton();
            this.ApplyVideoOptions();
            this.StopDialogueSpeedDemo();
        }

        [Header("Options")]
		[SerializeField]
		private List<GameObject> tabGroups;

        [Header("Gameplay Controls")]
        [SerializeField]
        private IncrementalSlider dialogueSpeedSlider;
        [SerializeField]
        private PixelText dialogueSpeedLabel;
        [SerializeField]
        private Sprite dialogueOpenMouth;
        [SerializeField]
        private Sprite dialogueClosedMouth;
        [SerializeField]
        private GenericUIButton resetSaveDataButton;        
        [SerializeField]
        private PixelText resetSaveText;
        [SerializeField]
        private IncrementalField languageField;
        [SerializeField]
        private GenericUIButton setLanguageButton;
        [SerializeField]
        private PixelText languageButtonText;
        [SerializeField]
        private LargeToggle flickeringToggle;
        [SerializeField]
        private LargeToggle screenshakeToggle;

        [Header("Video Controls")]
        [SerializeField]
        private IncrementalField resolutionField;
        [SerializeField]
        private LargeToggle noiseToggle;
        [SerializeField]
        private LargeToggle fullscreenToggle;
        [SerializeField]
        private IncrementalSlider gammaSlider;
        [SerializeField]
        private IncrementalField qualityField;
        [SerializeField]
        private GenericUIButton applyGraphicsButton;

        [Header("Audio Controls")]
        [SerializeField]
        private IncrementalSlider masterVolumeSlider;
        [SerializeField]
        private IncrementalSlider musicVolumeSlider;
        [SerializeField]
        private IncrementalSlider soundVolumeSlider;
        [SerializeField]
        private LargeToggle runInBackgroundToggle;

        /// <summary>
        /// Set by the resolution, quality and fullscreen handlers and cleared once
        /// ApplyVideoOptions has applied them.
        /// </summary>
        private bool videoOptionsChanged;
        /// <summary>
        /// Translated full label text, used as the demo's source and to restore the label.
        /// </summary>
        private string dialogueSpeedText;
        private Coroutine demoDialogueSpeedCoroutine;
        /// <summary>
        /// Counts reset-save presses; the reset runs once it exceeds 3.
        /// </summary>
        private int resetSaveButtonMessageIndex;
        private List<Resolution> availableResolutions = new List<Resolution>();

        /// <summary>
        /// Starts true, so the first non-space character in the demo flips to the closed mouth.
        /// </summary>
        private bool dialogueMouthOpen = true;
	}
}
