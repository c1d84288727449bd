/*
 * Shows text when the player interacts with the volume, either as a named dialogue event or as a
 * list of inspector lines shown one by one. PlayMessage freezes player movement for the whole
 * message. It brackets the text with the OnPreMessage and OnPostMessage hooks that subclasses
 * override, then fires postTextEvent. PlayingMessage keeps a second message from starting while
 * one runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using Sirenix.OdinInspector;

using DiskCardGame;

using UnityEngine.EventSystems;

namespace GBC
{
    public class DisplayTextVolume : PlayerCollisionVolume
    {
        [Header("Display Text")]

        [SerializeField]
        private bool definedEvent;

        [ShowIf("definedEvent", true)]
        [SerializeField]
        private string dialogueId;

        [SerializeField]
        protected TextBox.ScreenPosition screenPosition = TextBox.ScreenPosition.OppositeOfPlayer;

        [ShowIf("definedEvent", true)]
        [SerializeField]
        private DialogueSpeaker speaker;

        [SerializeField]
        private bool adjustAudioVolume = true;

        [HideIf("definedEvent", true)]
        [TextArea]
        [SerializeField]
        protected List<string> textLines;

        [SerializeField]
        protected TextBox.Style style;

        [SerializeField]
        private EventTrigger.TriggerEvent postTextEvent;

        public bool PlayingMessage { get; private set; }

        public void AppendLines(string line) => textLines.Add(line);

        protected override void OnPlayerInput()
        {
            if (!PlayingMessage)
            {
                StartCoroutine(PlayMessage());
            }
        }

        private IEnumerator PlayMessage()
        {
            PlayingMessage = true;

            OnPreMessage();

            Singleton<PlayerMovementController>.Instance.SetEnabled(false);
            // A non-empty dialogueId wins even when textLines also has entries.
            if (!string.IsNullOrEmpty(dialogueId))
            {
                yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent(dialogueId, style, speaker, null, screenPosition, adjustAudioVolume);
            }
            else
            {
                foreach (string message in textLines)
                {
                    // lastLine is true when the line's first index is the final one; with three
                    // distinct lines, only the third gets true.
                    yield return ShowSingleTextLine(message, textLines.IndexOf(message) == textLines.Count - 1);
                }
            }
            Singleton<PlayerMovementController>.Instance.SetEnabled(true);

            OnPostMessage();

            // Cleared before postTextEvent fires, so listeners already see the message as
            // finished.
            PlayingMessage = false;

            postTextEvent?.Invoke(null);
        }

        protected virtual void OnPreMessage()
        {
        }

        protected virtual void OnPostMessage()
        {
        }

        protected virtual IEnumerator ShowSingleTextLine(string message, bool lastLine)
        {
            // Ignores the screenPosition field and places the box opposite the player.
            yield return Singleton<TextBox>.Instance.ShowUntilInput(message, style, null, TextBox.ScreenPosition.OppositeOfPlayer, 0f, 
                lastLine, false, null, adjustAudioVolume, Emotion.Neutral);
        }
    }
}
