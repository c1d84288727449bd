/*
 * A multi-phase counting puzzle. Each phase shows one question object, and the player steps a
 * number up or down from zero with plus and minus buttons. The confirm check compares that number
 * with the solution at the same index. Interactables 1 and 2 are wired as plus and minus, and each
 * tints its frame and label on hover. UpdatePuzzleProgress resets the number to 0 and shows only
 * the current phase's question object.
 */
using System.Collections.Generic;


using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame
{
    public class MathCaptchaPuzzle : CaptchaPuzzle
    {
        protected override int NumPhases
        {
            get
            {
                return this.questionObjects.Length;
            }
        }

        /// <summary>
        /// Sets up phase 0 before Initialize runs.
        /// </summary>
        private void Awake()
        {
            this.UpdatePuzzleProgress();
        }

        protected override void OnInitialize(List<GenericMainInputInteractable> interactables)
        {
            GenericMainInputInteractable plusInteractable = interactables[1];
            GenericMainInputInteractable minusInteractable = interactables[2];

            plusInteractable.CursorEntered += delegate (MainInputInteractable i)
            {
                SetButtonColor(this.plusButtonText, this.plusButton, this.highlightedColor);
            };
            plusInteractable.CursorExited += delegate (MainInputInteractable i)
            {
                SetButtonColor(this.plusButtonText, this.plusButton, this.defaultColor);
            };
            plusInteractable.CursorSelectStarted += delegate(MainInputInteractable i)
            {
                OnPlusPressed();
            };

            minusInteractable.CursorEntered += delegate (MainInputInteractable i)
            {
                SetButtonColor(this.minusButtonText, this.minusButton, this.highlightedColor);
            };
            minusInteractable.CursorExited += delegate (MainInputInteractable i)
            {
                SetButtonColor(this.minusButtonText, this.minusButton, this.defaultColor);
            };
            minusInteractable.CursorSelectStarted += delegate (MainInputInteractable i)
            {
                OnMinusPressed();
            };
        }

        /// <summary>
        /// solutions is read with the same index as questionObjects, so it needs at least as many
        /// entries.
        /// </summary>
        protected override bool SolutionIsCorrect()
        {
            return currentNum == this.solutions[this.puzzleProgress];
        }

        protected override void UpdatePuzzleProgress()
        {
            this.currentNum = 0;
            this.numberText.SetText(this.currentNum.ToString(), true);

            for (int i = 0; i < this.questionObjects.Length; i++)
            {
                this.questionObjects[i].SetActive(i == this.puzzleProgress);
            }
        }

        /// <summary>
        /// There is no upper clamp. When the count reaches 666 the code calls Application.Quit
        /// before updating the text.
        /// </summary>
        private void OnPlusPressed()
        {
            PlayInteractSound();

            this.currentNum++;

            if (this.currentNum == 666)
            {
                Application.Quit();
            }

            this.numberText.SetText(this.currentNum.ToString(), true);
        }

        /// <summary>
        /// The count never drops below zero: a press at 0 gives -1, which is set back to 0 before
        /// the text updates.
        /// </summary>
        private void OnMinusPressed()
        {
            PlayInteractSound();

            this.currentNum--;

            if (this.currentNum < 0)
            {
                this.currentNum = 0;
            }

            this.numberText.SetText(this.currentNum.ToString(), true);
        }

        private void SetButtonColor(TextMeshPro text, SpriteRenderer button, Color c)
        {
            text.color = c;
            button.color = c;
        }

        [SerializeField]
        private GameObject[] questionObjects;
        [SerializeField]
        private int[] solutions;
        [SerializeField]
        private TextMeshPro numberText;
        [SerializeField]
        private SpriteRenderer plusButton;
        [SerializeField]
        private TextMeshPro plusButtonText;
        [SerializeField]
        private SpriteRenderer minusButton;
        [SerializeField]
        private TextMeshPro minusButtonText;

        /// <summary>
        /// The number the player has entered for the current phase. It returns to 0 whenever a
        /// phase loads or a wrong answer resets progress.
        /// </summary>
        private int currentNum;
    }
}
