/*
 * ShowUntilInput runs one line of dialogue: it places and skins the box, lowers the music, types
 * the translated message, then waits for Select or for a choice button. The choice buttons only
 * set chosenOption, which the coroutine polls. currentSpeaker and voicePerLetter are set at the
 * start of each line and read by OnDisplayCharacter as PixelSequentialText reports characters, so
 * the voice follows the line being typed. Hide clears the box and brings the music back up.
 * Portraits are matched to speakers by id for emotions and for the enter and exit animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
    /// <summary>
    /// The pixel text box: types a message, with the speaker's portrait and voice, and waits for
    /// the player to continue or to pick one of two choices.
    /// </summary>
    public class TextBox : Singleton<TextBox>
    {
        /// <summary>
        /// The first four follow CardTemple's order, so a temple converts straight to its style.
        /// </summary>
        public enum Style
        {
            Nature,
            Undead,
            Tech,
            Magic,
            Neutral
        }

        public enum ScreenPosition
        {
            OppositeOfPlayer,
            ForceTop,
            ForceBottom
        }

        /// <summary>
        /// Two choices shown under a message. The callback gets 0 for the first, 1 for the second.
        /// </summary>
        public class Prompt
        {
            public string choice1;

            public string choice2;

            public Action<int> choiceCallback;

            public Prompt(string choice1, string choice2, Action<int> choiceCallback)
            {
                this.choice1 = choice1;
                this.choice2 = choice2;
                this.choiceCallback = choiceCallback;
            }
        }

        /// <summary>
        /// Pairs a style with its box sprite in the inspector. A style with no entry leaves the box
        /// with whatever sprite it showed last.
        /// </summary>
        [Serializable]
        private class StyleSprite
        {
            public Style style;

            public Sprite sprite;
        }

        [SerializeField]
        private GameObject boxParent;

        [SerializeField]
        private SpriteRenderer boxRenderer;

        [SerializeField]
        private List<StyleSprite> styleSprites = new List<StyleSprite>();

        [SerializeField]
        private PixelSequentialText text;

        [SerializeField]
        private GameObject continueArrow;

        /// <summary>
        /// Local positions of boxParent, picked between by ShowsAtTop.
        /// </summary>
        [SerializeField]
        private Vector2 topPosition;

        [SerializeField]
        private Vector2 bottomPosition;

        /// <summary>
        /// Found by the speaker's Id. A speaker with no portrait here still talks, but shows no
        /// emotion and no enter or exit animation.
        /// </summary>
        [SerializeField]
        private List<DialoguePortrait> portraits = new List<DialoguePortrait>();

        [Header("Prompt")]
        [SerializeField]
        private GameObject promptParent;

        [SerializeField]
        private GenericUIButton choice1Button;

        [SerializeField]
        private GenericUIButton choice2Button;

        [SerializeField]
        private PixelText choice1Text;

        [SerializeField]
        private PixelText choice2Text;

        private DialogueSpeaker currentSpeaker;

        /// <summary>
        /// False when speakOnce voiced the whole line at the start, so OnDisplayCharacter stays
        /// silent.
        /// </summary>
        private bool voicePerLetter;

        /// <summary>
        /// Makes the lowering happen once in ShowBox and the restoring once in Hide, however many
        /// lines are shown in between.
        /// </summary>
        private bool audioLowered;

        /// <summary>
        /// -1 means no choice yet. The prompt wait ends when a button sets 0 or 1.
        /// </summary>
        private int chosenOption = -1;

        private const float LOWERED_LOOP_VOLUME = 0.35f;

        /// <summary>
        /// Hide fades the loop back to this level over 0.5 seconds.
        /// </summary>
        private const float DEFAULT_LOOP_VOLUME = 0.55f;

        private void Start()
        {
            // Subscribed once, so every character of every line passes through OnDisplayCharacter.
            this.text.DisplayCharacter += this.OnDisplayCharacter;
            // The handlers only record the choice. The prompt wait in ShowUntilInput picks it up
            // on a later frame.
            this.choice1Button.OnButtonDown += delegate
            {
                this.chosenOption = 0;
            };
            this.choice2Button.OnButtonDown += delegate
            {
                this.chosenOption = 1;
            };
        }

        /// <summary>
        /// Types the message and waits for Select (which first finishes the typing), or for a
        /// choice when a prompt is given. With hideAfter the box closes afterwards; otherwise it
        /// stays for the next line. With speakOnce the speaker's voice sounds once for the line
        /// instead of with each letter.
        /// </summary>
        public IEnumerator ShowUntilInput(string message, Style style, DialogueSpeaker speaker = null, ScreenPosition screenPosition = ScreenPosition.OppositeOfPlayer, float initialPause = 0f, bool hideAfter = true, bool speakOnce = false, Prompt prompt = null, bool adjustAudioVolume = true, Emotion emotion = Emotion.Neutral)
        {
            // The wait comes before the box appears, so nothing shows during the pause.
            if (initialPause > 0f)
            {
                yield return new WaitForSeconds(initialPause);
            }
            this.ShowBox(style, screenPosition, adjustAudioVolume);
            // Set before typing starts, because OnDisplayCharacter reads both fields from the
            // first character on.
            this.currentSpeaker = speaker;
            this.voicePerLetter = !speakOnce;
            if (speaker != null)
            {
                DialoguePortrait portrait = this.GetPortrait(speaker);
                if (portrait != null)
                {
                    portrait.SetEmotion(emotion);
                }
                if (speakOnce)
                {
                    // One voice sound for the whole line, passing 0 where the per-letter calls
                    // pass the text's VoicePitchAdjust.
                    speaker.PlayVoiceSound(0f);
                }
            }
            this.text.PlayMessage(Localization.Translate(message));
            while (this.text.PlayingMessage)
            {
                // Select while typing only completes the text; continuing needs a press on a later
                // frame.
                if (InputButtons.GetButtonDown(Button.Select))
                {
                    this.text.SkipToEnd();
                }
                yield return null;
            }
            // Lets one more frame pass between the end of typing and the input wait below.
            yield return null;
            if (prompt != null)
            {
                // Reset before the choices appear, so a choice left from an earlier prompt can't
                // end this wait at once.
                this.chosenOption = -1;
                this.promptParent.SetActive(true);
                this.choice1Text.SetText(Localization.Translate(prompt.choice1), false);
                this.choice2Text.SetText(Localization.Translate(prompt.choice2), false);
                yield return new WaitUntil(() => this.chosenOption >= 0);
                this.promptParent.SetActive(false);
                if (prompt.choiceCallback != null)
                {
                    // The callback runs before the speaker is cleared and before the box is
                    // hidden.
                    prompt.choiceCallback(this.chosenOption);
                }
            }
            else
            {
                this.continueArrow.SetActive(true);
                yield return new WaitUntil(() => InputButtons.GetButtonDown(Button.Select));
                this.continueArrow.SetActive(false);
            }
            // Cleared so that characters typed after this line don't play this speaker's voice.
            this.currentSpeaker = null;
            // Without hideAfter, the box, its sprite and the lowered music stay in place for the
            // next ShowUntilInput.
            if (hideAfter)
            {
                this.Hide();
            }
        }

        public void EnterSpeaker(DialogueSpeaker speaker)
        {
            DialoguePortrait portrait = this.GetPortrait(speaker);
            if (portrait != null)
            {
                portrait.Enter();
            }
        }

        public void ExitSpeaker(DialogueSpeaker speaker)
        {
            DialoguePortrait portrait = this.GetPortrait(speaker);
            if (portrait != null)
            {
                portrait.Exit();
            }
        }

        public void Shake(float amount)
        {
            // The shake reaches 0.01 units per unit of amount on x and y over 0.15 seconds; amount
            // 2 gives 0.02.
            Tween.Shake(this.boxParent.transform, this.boxParent.transform.localPosition, new Vector3(0.01f, 0.01f, 0f) * amount, 0.15f, 0f, Tween.LoopType.None, null, null, true);
        }

        /// <summary>
        /// Closes the box and brings the music back up if showing it turned the music down.
        /// </summary>
        public void Hide()
        {
            this.text.Clear();
            this.continueArrow.SetActive(false);
            this.promptParent.SetActive(false);
            this.boxParent.SetActive(false);
            // Raises the music only if this box lowered it, so boxes shown with adjustAudioVolume
            // false leave the volume alone.
            if (this.audioLowered)
            {
                this.audioLowered = false;
                AudioController.Instance.SetLoopVolume(DEFAULT_LOOP_VOLUME, 0.5f, 0, true);
            }
        }

        private void ShowBox(Style style, ScreenPosition screenPosition, bool adjustAudioVolume)
        {
            StyleSprite styleSprite = this.styleSprites.Find((StyleSprite x) => x.style == style);
            if (styleSprite != null)
            {
                this.boxRenderer.sprite = styleSprite.sprite;
            }
            this.boxParent.transform.localPosition = this.ShowsAtTop(screenPosition) ? this.topPosition : this.bottomPosition;
            this.boxParent.SetActive(true);
            this.continueArrow.SetActive(false);
            this.promptParent.SetActive(false);
            // The music is lowered once per showing, even when several lines follow without a
            // Hide.
            if (adjustAudioVolume && !this.audioLowered)
            {
                this.audioLowered = true;
                AudioController.Instance.SetLoopVolume(LOWERED_LOOP_VOLUME, 0.5f, 0, true);
            }
        }

        /// <summary>
        /// Opposite of the player means the top when the player stands in the lower half of the
        /// camera's view, and also when there is no player (as in battles).
        /// </summary>
        private bool ShowsAtTop(ScreenPosition screenPosition)
        {
            switch (screenPosition)
            {
            case ScreenPosition.ForceTop:
                return true;
            case ScreenPosition.ForceBottom:
                return false;
            default:
                if (Singleton<PlayerMovementController>.Instance == null || Singleton<CameraController>.Instance == null)
                {
                    return true;
                }
                // For example, a player at y 2 under a camera at y 5 puts the box at the top.
                return Singleton<PlayerMovementController>.Instance.transform.position.y < Singleton<CameraController>.Instance.transform.position.y;
            }
        }

        private DialoguePortrait GetPortrait(DialogueSpeaker speaker)
        {
            if (speaker == null)
            {
                return null;
            }
            // The first portrait whose CharacterId equals the speaker's Id, or null when none
            // matches.
            return this.portraits.Find((DialoguePortrait x) => x.CharacterId == speaker.Id);
        }

        private void OnDisplayCharacter(string message, int index)
        {
            // Silent when no speaker is set, or when speakOnce already voiced the line.
            if (this.currentSpeaker != null && this.voicePerLetter)
            {
                this.currentSpeaker.PlayVoiceSound(this.text.VoicePitchAdjust);
            }
        }
    }
}
