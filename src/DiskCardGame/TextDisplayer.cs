/*
 * Shows opponent dialogue as one animated line of text with a voice clip and a continue triangle,
 * either timed or held until Select is released. PlayDialogueEvent drives a whole event: it looks
 * up the lines, fires the line callbacks, runs any head-animation instruction, and yields to
 * ShowThenClear or ShowUntilInput for each line. Both of those render through ShowMessage, which
 * applies the speaker's style, sets the text, restarts the letter animation and plays a voice
 * clip. The continuePressed and skipToEnd flags, set by ManagedUpdate and Interrupt, let other
 * code end a held line or the rest of an event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.TextAnimation;

namespace DiskCardGame
{
    public class TextDisplayer : Singleton<TextDisplayer>
    {
        /// <summary>
        /// What PlayDialogueEvent does when another event is already playing: wait for it, cut it
        /// short and then run, or drop the new request.
        /// </summary>
        public enum EventIntersectMode
        {
            Wait,
            Interrupt,
            CancelSelf
        }

        /// <summary>
        /// Auto lines clear after a timed delay, and Input lines stay until Select is released.
        /// </summary>
        public enum MessageAdvanceMode
        {
            Auto,
            Input
        }

        /// <summary>
        /// The value is cast to int and passed to TextAnimation.PlayAnimation, so member order must
        /// match the animation slots on that component.
        /// </summary>
        public enum LetterAnimation
        {
            Jitter,
            WavyJitter,
            None
        }

        /// <summary>
        /// Field-of-view offset and eyelid intensity that PlayDialogueEvent uses for input-advanced
        /// lines. They are milder than ShowUntilInput's own defaults of -2.5 and 0.5.
        /// </summary>
        public const float LIGHT_FOV_ADJUST = -0.65f;
        public const float LIGHT_EYELID_EFFECT = 0.4f;

        /// <summary>
        /// Per-speaker look and voice. ShowMessage uses the first entry in alternateSpeakerStyles
        /// whose speaker matches, else defaultStyle.
        /// </summary>
        [Serializable]
        private class SpeakerTextStyle
        {
            public DialogueEvent.Speaker speaker;

            public Color color;

            public Font font;

            public int fontSizeChange;

            public Sprite triangleSprite;
            public Vector2 triangleOffset;

            /// <summary>
            /// Prepended to the emotion clip id, so a prefix "x_" turns voice_calm into
            /// x_voice_calm.
            /// </summary>
            public string voiceSoundIdPrefix = "";

            public float voiceSoundVolume = 0.35f;
        }

        public Action startOfDialogueLines;
        public Action<DialogueEvent.Line> newDialogueEventLine;
        public Action endOfDialogueLines;

        [SerializeField]
        private Text textMesh;

        [SerializeField]
        private TextAnimation textAnimation;

        [SerializeField]
        private Animator triangleAnim;

        [SerializeField]
        private Image triangleImage;

        [SerializeField]
        private Image textShadow;

        [Header("Text Style")]
        [SerializeField]
        private SpeakerTextStyle defaultStyle;

        [SerializeField]
        private List<SpeakerTextStyle> alternateSpeakerStyles;

        /// <summary>
        /// The triangle parent's position recorded at Start. Each style's triangleOffset is added
        /// to this base rather than to the current position, so offsets don't pile up across
        /// speakers.
        /// </summary>
        private Vector2 baseTrianglePos;

        /// <summary>
        /// Set by a Select release in ManagedUpdate or by Interrupt. ShowUntilInput clears it after
        /// its opening delay and then polls it every frame.
        /// </summary>
        private bool continuePressed;

        /// <summary>
        /// Once set, PlayDialogueEvent stops after the current line. It is reset at the start of
        /// each event.
        /// </summary>
        private bool skipToEnd;

        private AudioSource currentAudio;
        private string voiceSoundIdPrefix = "";
        private float voiceVolume = 1f;

        /// <summary>
        /// True while the text object is active; Show and Clear toggle it.
        /// </summary>
        public bool Displaying
        {
            get
            {
                return textMesh.gameObject.activeSelf;
            }
        }

        public bool PlayingEvent { get; private set; }

        public MessageAdvanceMode CurrentAdvanceMode { get; private set; }

        /// <summary>
        /// Hides the text and jumps the triangle to the end of its clear animation. The base
        /// position is recorded before the first style is applied because SetTextStyle offsets from
        /// it.
        /// </summary>
        private void Start()
        {
            textMesh.gameObject.SetActive(false);
            triangleAnim.Play("clear",0,1f);
            baseTrianglePos = triangleAnim.transform.parent.localPosition;

            SetTextStyle(defaultStyle);
        }
        
        /// <summary>
        /// A release of Select counts as continue, not a press.
        /// </summary>
        public override void ManagedUpdate()
        {
            if (InputButtons.GetButtonUp(Button.Select))
            {
                continuePressed = true;
            }
        }

        public void Show()
        {
            textMesh.gameObject.SetActive(true);
            textShadow.gameObject.SetActive(true);

            if (LeshyAnimationController.Instance != null)
            {
                LeshyAnimationController.Instance.SetEyesAnimated(true);
            }
        }

        /// <summary>
        /// Hides the text and shadow but leaves any voice clip playing. The eyes stop animating if
        /// a Leshy controller exists.
        /// </summary>
        public void Clear()
        {
            textMesh.gameObject.SetActive(false);
            textShadow.gameObject.SetActive(false);
            if (LeshyAnimationController.Instance != null)
            {
                LeshyAnimationController.Instance.SetEyesAnimated(false);
            }
        }

        /// <summary>
        /// Ends a held line on the next poll and makes the running event stop after that line.
        /// </summary>
        public void Interrupt()
        {
            continuePressed = true;
            skipToEnd = true;
        }

        public IEnumerator PlayDialogueEvent(string eventId, MessageAdvanceMode advanceMode = MessageAdvanceMode.Auto, EventIntersectMode intersectMode = EventIntersectMode.Wait, string[] variableStrings = null, Action<DialogueEvent.Line> newLineCallback = null)
        {
            // With Interrupt, the running event finishes its current line and exits before this
            // one starts. Wait lets the running event play out fully.
            if (PlayingEvent)
            {
                switch (intersectMode)
                {
                    case EventIntersectMode.CancelSelf:
                        yield break;
                    case EventIntersectMode.Interrupt:
                        continuePressed = true;
                        skipToEnd = true;
                        yield return new WaitUntil(() => !PlayingEvent);
                        break;
                    case EventIntersectMode.Wait:
                        yield return new WaitUntil(() => !PlayingEvent);
                        break;
                }
            }

            // skipToEnd is cleared only after any wait. Otherwise an Interrupt that ended the
            // previous event would also end this one after its first line.
            PlayingEvent = true;
            skipToEnd = false;

            DialogueEvent dialogEvent = DialogueDataUtil.Data.GetEvent(eventId);
            if (dialogEvent != null)
            {
                startOfDialogueLines?.Invoke();

                // The stored repeat count minus one selects which set of lines to show. The event
                // is marked played after the loop, even when skipToEnd cut it short.
                int repeatCount = DialogueEventsData.GetEventRepeatCount(eventId) - 1;
                var lines = dialogEvent.GetLines(repeatCount);
                for (int i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];
                    
                    newLineCallback?.Invoke(line);
                    newDialogueEventLine?.Invoke(line);

                    // The instruction runs before the line is shown, so head animations start
                    // together with the text.
                    ParseSpecialInstruction(line.specialInstruction);

                    // speakerIndex must be a valid index into the event's speakers list.
                    var speaker = dialogEvent.speakers[line.speakerIndex];

                    switch (advanceMode)
                    {
                        case MessageAdvanceMode.Auto:
                            // Auto lines show for about 2.5 seconds scaled by text speed, then
                            // pause for 0.2 seconds.
                            yield return ShowThenClear(line.text, 2.5f, 0.2f, line.emotion, line.letterAnimation, speaker, variableStrings);
                            break;
                        case MessageAdvanceMode.Input:
                            yield return ShowUntilInput(line.text, LIGHT_FOV_ADJUST, LIGHT_EYELID_EFFECT, line.emotion, line.letterAnimation, speaker, variableStrings);
                            break;
                    }

                    // Checked only after a line finishes, so an interrupt ends the current line's
                    // wait rather than dropping it instantly.
                    if (skipToEnd)
                    {
                        break;
                    }
                }

                endOfDialogueLines?.Invoke();

                DialogueEventsData.MarkEventPlayed(eventId);
            }

            // Also cleared when the event id is not found, so callers waiting in Wait or Interrupt
            // mode are released.
            PlayingEvent = false;
        }

        public IEnumerator ShowUntilInput(string message, float effectFOVOffset = -2.5f, float effectEyelidIntensity = 0.5f, Emotion emotion = Emotion.Neutral, LetterAnimation letterAnimation = LetterAnimation.Jitter, DialogueEvent.Speaker speaker = DialogueEvent.Speaker.Single, string[] variableStrings = null, bool obeyTimescale = true)
        {
            // An empty result skips everything, leaving the cursor, camera and eyelid untouched.
            string transformedMessage = DialogueParser.ParseDialogueCodes(Localization.Translate(message),variableStrings);
            if (!string.IsNullOrEmpty(transformedMessage))
            {
                CurrentAdvanceMode = MessageAdvanceMode.Input;

                // Interaction is locked, the view zooms and the eyelid darkens over 0.15 s before
                // the text appears. All three are undone after input.
                InteractionCursor.Instance.InteractionDisabled = true;
                ViewManager.Instance.OffsetFOV(effectFOVOffset, 0.15f, obeyTimescale);
                UIManager.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(effectEyelidIntensity, 0.15f);

                if (obeyTimescale)
                {
                    yield return new WaitForSeconds(0.15f);
                }
                else
                {
                    yield return new WaitForSecondsRealtime(0.15f);
                }

                // UnscaledTime keeps the triangle animating while game time is slowed or paused.
                triangleAnim.updateMode = obeyTimescale ? AnimatorUpdateMode.Normal : AnimatorUpdateMode.UnscaledTime;
                triangleAnim.ResetTrigger("clear");
                triangleAnim.Play("idle", 0, 0f);

                ShowMessage(transformedMessage, emotion, letterAnimation, speaker, variableStrings);

                if (obeyTimescale)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                else
                {
                    yield return new WaitForSecondsRealtime(0.2f);
                }

                // Clearing the flag only after the 0.2 s delay discards any Select release from
                // the previous line, so one press can't skip two lines.
                continuePressed = false;
                while (!continuePressed)
                {
                    yield return null;
                }

                Clear();
                triangleAnim.SetTrigger("clear");

                if (obeyTimescale)
                {
                    yield return new WaitForSeconds(0.05f);
                }
                else
                {
                    yield return new WaitForSecondsRealtime(0.05f);
                }

                InteractionCursor.Instance.InteractionDisabled = false;
                // The view and eyelid return to normal over 0.15 s.
                ViewManager.Instance.OffsetFOV(0f, 0.15f);
                UIManager.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 0.15f);
            }
        }

        public IEnumerator ShowThenClear(string message, float length = 2.5f, float waitAfterClear = 0f, Emotion emotion = Emotion.Neutral, LetterAnimation letterAnimation = LetterAnimation.Jitter, DialogueEvent.Speaker speaker = DialogueEvent.Speaker.Single, string[] variableStrings = null)
        {
            string transformedMessage = ShowMessage(message, emotion, letterAnimation, speaker, variableStrings);
            if (!string.IsNullOrEmpty(transformedMessage))
            {
                CurrentAdvanceMode = MessageAdvanceMode.Auto;

                // Example with length 2.5: the allowed range is 2.25 to 4.375. Text speed 1 gives
                // 3.75, which passes unchanged. Speed 0.5 gives 1.875, which is raised to 2.25.
                float lengthVariance = Mathf.Clamp(length * GameOptions.DialogueTextSpeed * 1.5f, length * 0.9f, length * 1.75f);
                yield return new WaitForSeconds(lengthVariance);

                // Clear, but don't stop audio
                if (textMesh.text == transformedMessage)
                {
                    // Skipped when another message has replaced the text in the meantime, so a
                    // newer line isn't hidden.
                    Clear();
                }
                yield return new WaitForSeconds(waitAfterClear);
            }
        }

        /// <summary>
        /// Returns the translated, code-substituted, upper-cased text that is actually displayed.
        /// ShowThenClear compares against it later to tell whether its message is still on screen.
        /// </summary>
        public string ShowMessage(string message, Emotion emotion = Emotion.Neutral, LetterAnimation letterAnimation = LetterAnimation.Jitter, DialogueEvent.Speaker speaker = DialogueEvent.Speaker.Single, string[] variableStrings = null)
        {
            string transformedMessage = DialogueParser.ParseDialogueCodes(Localization.Translate(message),variableStrings);
            transformedMessage = Localization.ToUpper(transformedMessage);

            // The style is reapplied on every message, so speakers can alternate line by line.
            SpeakerTextStyle alternateStyle = alternateSpeakerStyles.Find(x => x.speaker == speaker);
            if (alternateStyle != null)
            {
                SetTextStyle(alternateStyle);
            }
            else
            {
                SetTextStyle(defaultStyle);
            }

            Show();
            textMesh.text = transformedMessage;

            // Start animations
            textAnimation.StopAllAnimations(true);
            // Stopping first makes the letter animation restart from the beginning for the new
            // text.
            textAnimation.PlayAnimation((int)letterAnimation);

            // Play sound
            PlayVoiceSound(emotion);
            return transformedMessage;
        }

        /// <summary>
        /// The previous clip fades over 0.15 s instead of stopping, and the new clip starts right
        /// away.
        /// </summary>
        private void PlayVoiceSound(Emotion emotion)
        {
            // Fade out the currently playing sound
            if (currentAudio != null)
            {
                AudioController.Instance.FadeSourceVolume(currentAudio, 0f, 0.15f, true);
            }

            // Neutral, and any emotion without its own case, uses the calm clip.
            string id = "voice_calm";
            switch (emotion)
            {
                case Emotion.Anger:
                    id = "voice_frustrated";
                    break;
                case Emotion.Laughter:
                    id = "voice_laughing";
                    break;
                case Emotion.Curious:
                    id = "voice_curious";
                    break;
            }

            id = voiceSoundIdPrefix + id;

            currentAudio = AudioController.Instance.PlaySound2D(id, MixerGroup.OpponentVoiceSFX, voiceVolume, 0f, null, null,
                new AudioParams.Randomization(true));
            // The null check covers the case where no source is returned.
            if (currentAudio != null)
                currentAudio.reverbZoneMix = 0f;
        }

        private void SetTextStyle(SpeakerTextStyle style)
        {
            SetTextColor(style.color);
            voiceSoundIdPrefix = style.voiceSoundIdPrefix;
            voiceVolume = style.voiceSoundVolume;

            // The size change applies only when localization keeps the style's own font; a
            // substituted font keeps the current size. Example: fontSizeChange 2 gives size 6.
            textMesh.font = Localization.GetLocalizedFont(style.font);
            if (textMesh.font == style.font)
                textMesh.fontSize = 4 + style.fontSizeChange;

            triangleImage.sprite = style.triangleSprite;
            triangleAnim.transform.parent.localPosition = baseTrianglePos + style.triangleOffset;
        }

        private void SetTextColor(Color c)
        {
            textMesh.color = triangleImage.color = c;
        }

        private void ParseSpecialInstruction(string specialInstruction)
        {
            // Only the first matching prefix runs. An instruction that matches none of them does
            // nothing.
            if (specialInstruction.StartsWith("[headAnim"))
            {
                string animKey = DialogueParser.GetStringValue(specialInstruction, "headAnim");
                Singleton<OpponentAnimationController>.Instance.PlayHeadAnim(animKey);
            }
            else if (specialInstruction.StartsWith("[headTrigger"))
            {
                string triggerKey = DialogueParser.GetStringValue(specialInstruction, "headTrigger");
                Singleton<OpponentAnimationController>.Instance.SetHeadTrigger(triggerKey);
            }
            else if (specialInstruction.StartsWith("[headBoolOn"))
            {
                string headBoolParam = DialogueParser.GetStringValue(specialInstruction, "headBoolOn");
                Singleton<OpponentAnimationController>.Instance.SetHeadBool(headBoolParam, true);
            }
            else if (specialInstruction.StartsWith("[headBoolOff"))
            {
                string headBoolParam = DialogueParser.GetStringValue(specialInstruction, "headBoolOff");
                Singleton<OpponentAnimationController>.Instance.SetHeadBool(headBoolParam, false);
            }
        }
    }
}
