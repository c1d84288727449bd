/*
 * A multi-phase picture-selection puzzle. Each entry of imageCollections is a phase that assigns
 * one image per ImageCaptchaButton. A phase is solved when each button's pressed state matches
 * that entry's solution flags. Interactables from index 1 onward drive imageButtons from index 0
 * onward, so there must be one button for each interactable after the first.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace DiskCardGame
{
    public class ImagesCaptchaPuzzle : CaptchaPuzzle
    {
        protected override int NumPhases
        {
            get
            {
                return this.imageCollections.Count;
            }
        }

        /// <summary>
        /// Shows the first collection's images before Initialize, while puzzleProgress is still 0.
        /// </summary>
        private void Awake()
        {
            this.UpdatePuzzleProgress();
        }

        protected override void OnInitialize(List<GenericMainInputInteractable> interactables)
        {
            for (int i = 1; i < interactables.Count; i++)
            {
                // The local copy gives each closure its own button instead of the shared loop
                // variable.
                ImageCaptchaButton imageButton = this.imageButtons[i - 1];
                interactables[i].CursorEntered += delegate (MainInputInteractable m)
                {
                    imageButton.OnCursorEnter(this.highlightedColor);
                };
                interactables[i].CursorExited += delegate (MainInputInteractable m)
                {
                    imageButton.OnCursorExit(this.defaultColor);
                };
                interactables[i].CursorSelectStarted += delegate (MainInputInteractable m)
                {
                    imageButton.OnPressed();
                    PlayInteractSound();
                };
            }
        }

        /// <summary>
        /// Buttons past the end of the solution list are not checked, so their state doesn't
        /// matter.
        /// </summary>
        protected override bool SolutionIsCorrect()
        {
            for (int i = 0; i < this.imageCollections[this.puzzleProgress].solution.Count; i++)
            {
                if (this.imageCollections[this.puzzleProgress].solution[i] != this.imageButtons[i].Pressed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Also clears presses from the previous phase. Each collection needs at least one image
        /// per button.
        /// </summary>
        protected override void UpdatePuzzleProgress()
        {
            for (int i = 0; i < this.imageButtons.Count; i++)
            {
                this.imageButtons[i].Unpress();
                this.imageButtons[i].SetImage(this.imageCollections[this.puzzleProgress].images[i]);
            }
        }

        [SerializeField]
        private List<ImageCaptchaButton> imageButtons;
        [SerializeField]
        private List<ImagesCaptchaPuzzle.ImageCollection> imageCollections;

        [Serializable]
        private class ImageCollection
        {
            public List<bool> solution = new List<bool>();
            public List<Sprite> images = new List<Sprite>();
        }
    }
}
