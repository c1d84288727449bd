/*
 * A multi-phase puzzle that first shows an instructions screen covered by one full-screen
 * interactable. Pressing it hides the instructions and, after 0.1 seconds, reveals three emotion
 * toggle buttons and the other inputs. Each phase in the questions list sets a translated question
 * and one sprite per button. A phase is solved when each button's pressed state matches that
 * question's solution flags. Interactable 0 is only shown and hidden here, 1 to 3 drive
 * emotionButtons 0 to 2, and 4 is the full-screen press.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
    public class EmotionsCaptchaPuzzle : CaptchaPuzzle
    {
        protected override int NumPhases
        {
            get
            {
                return this.questions.Count;
            }
        }

        /// <summary>
        /// Fills in the first question before Initialize runs, since puzzleProgress starts at 0.
        /// </summary>
        private void Awake()
        {
            this.UpdatePuzzleProgress();
        }

        protected override void OnInitialize(List<GenericMainInputInteractable> interactables)
        {
            this.nonFullscreenInteractables.Add(interactables[0]);

            for (int i = 1; i < 4; i++)
            {
                // Copied to a local so each closure keeps its own button. The loop variable i is
                // shared by every iteration and would read 4 when an event fires.
                var EmotionButton = emotionButtons[i - 1];
                interactables[i].CursorEntered += delegate (MainInputInteractable m)
                {
                    EmotionButton.OnCursorEnter(this.highlightedColor);
                };
                interactables[i].CursorExited += delegate (MainInputInteractable m)
                {
                    EmotionButton.OnCursorExit(this.defaultColor);
                };
                interactables[i].CursorSelectStarted += delegate (MainInputInteractable m)
                {
                    EmotionButton.OnPressed();
                    PlayInteractSound();
                };

                this.nonFullscreenInteractables.Add(interactables[i]);
            }

            fullscreenInteractable = interactables[4];
            // Delegate.Combine appends this handler, so any handlers already on index 4 still run.
            fullscreenInteractable.CursorSelectStarted = (Action<MainInputInteractable>)Delegate.Combine(interactables[4].CursorSelectStarted, new Action<MainInputInteractable>(delegate (MainInputInteractable m)
            {
                OnInstructionsPressed();
                PlayInteractSound();
            }));

            this.emotionsParent.SetActive(false);
            this.instructionsText.SetActive(true);

            // Everything except the full-screen input stays hidden until the instructions are
            // dismissed.
            this.nonFullscreenInteractables.ForEach(delegate (GenericMainInputInteractable x)
            {
                x.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Compares only as many buttons as the solution has entries. Example: the flags true,
        /// false, true pass only when the first and third buttons are pressed and the second is
        /// not.
        /// </summary>
        protected override bool SolutionIsCorrect()
        {
            for (int i = 0; i < this.questions[this.puzzleProgress].solution.Count; i++)
            {
                if (this.questions[this.puzzleProgress].solution[i] != this.emotionButtons[i].Pressed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unpress clears selections left from the previous phase. The sprites list needs at least
        /// one entry per button.
        /// </summary>
        protected override void UpdatePuzzleProgress()
        {
            this.questionText.SetText(Localization.Translate(this.questions[this.puzzleProgress].questionText), true);

            for (int i = 0; i < this.emotionButtons.Count; i++)
            {
                this.emotionButtons[i].Unpress();
                this.emotionButtons[i].SetMainSprite(this.questions[this.puzzleProgress].sprites[i]);
            }
        }

        private void OnInstructionsPressed()
        {
            instructionsText.SetActive(false);
            fullscreenInteractable.gameObject.SetActive(false);

            // After the delay the emotions and the other inputs appear, while the full-screen
            // input stays inactive for the rest of the puzzle.
            CustomCoroutine.WaitThenExecute(0.1f, delegate
            {
                emotionsParent.SetActive(true);
                nonFullscreenInteractables.ForEach(delegate (GenericMainInputInteractable x)
                {
                    x.gameObject.SetActive(true);
                });
            }, false);
        }

        [SerializeField]
        private GameObject instructionsText;
        [SerializeField]
        private TextMeshPro questionText;
        [SerializeField]
        private GameObject emotionsParent;
        [SerializeField]
        private List<CaptchaToggleButton> emotionButtons;
        [SerializeField]
        private List<EmotionsCaptchaPuzzle.EmotionQuestion> questions;

        private List<GenericMainInputInteractable> nonFullscreenInteractables = new List<GenericMainInputInteractable>();

        /// <summary>
        /// One phase: text passed through Localization.Translate, plus per-button solution flags
        /// and sprites that are matched to emotionButtons by index.
        /// </summary>
        [Serializable]
        private class EmotionQuestion
        {
            [TextArea]
            public string questionText;
            public List<bool> solution = new List<bool>();
            public List<Sprite> sprites = new List<Sprite>();
        }

        private GenericMainInputInteractable fullscreenInteractable;
    }
}
