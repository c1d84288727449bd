/*
 * A one-phase puzzle passed by clicking a checkbox frame. Once the DredgingRoomUnlocked story
 * event is done, the frame becomes clickable after a one-second delay. A click animates the check
 * mark in and then runs the base confirm path, which always succeeds. Until that event is done,
 * only the pre-network content shows and input stays disabled.
 */
using System.Collections.Generic;
using Pixelplacement;

using UnityEngine;

namespace DiskCardGame
{
    public class CheckmarkCaptchaPuzzle : CaptchaPuzzle
    {
        protected override int NumPhases
        {
            get
            {
                return 1;
            }
        }

        [SerializeField]
        private GameObject preNetworkParent;

        [SerializeField]
        private GameObject checkmarkParent;

        [SerializeField]
        private SpriteRenderer checkMark;

        [SerializeField]
        private SpriteRenderer checkMarkFrame;

        /// <summary>
        /// Input starts disabled with the pre-network content visible. It is enabled only in the
        /// delayed branch below, so without the story event this puzzle cannot be completed.
        /// </summary>
        protected override void OnInitialize(List<GenericMainInputInteractable> interactables)
        {
            preNetworkParent.SetActive(true);
            checkmarkParent.SetActive(false);
            SetInteractablesEnabled(false);

            if (StoryEventsData.EventCompleted(StoryEvent.DredgingRoomUnlocked))
            {
                interactables[0].CursorEntered += delegate (MainInputInteractable m)
                {
                    OnFrameCursorEnter();
                };
                interactables[0].CursorExited += delegate (MainInputInteractable m)
                {
                    OnFrameCursorExit();
                };
                interactables[0].CursorSelectStarted += delegate (MainInputInteractable m)
                {
                    OnFramePressed();
                };

                checkMark.enabled = false;

                CustomCoroutine.WaitThenExecute(1f, delegate
                {
                    // The switch is skipped if the puzzle content has been turned off during the
                    // second, for example by Cleanup's flicker.
                    if (puzzleParent.activeInHierarchy)
                    {
                        SetInteractablesEnabled(true);
                        preNetworkParent.SetActive(false);
                        checkmarkParent.SetActive(true);
                    }
                }, false);
            }
        }

        /// <summary>
        /// Always true, so with one phase the first confirm goes straight to completion.
        /// </summary>
        protected override bool SolutionIsCorrect()
        {
            return true;
        }

        protected override void UpdatePuzzleProgress()
        {

        }

        /// <summary>
        /// The check mark's set scale is saved, zeroed, then tweened back with a spring ease so it
        /// pops in. Input is disabled so the frame can't be pressed again before the confirm runs
        /// 0.5 seconds later.
        /// </summary>
        private void OnFramePressed()
        {
            PlayInteractSound();

            checkMark.enabled = true;
            Vector3 scale = checkMark.transform.localScale;

            checkMark.transform.localScale = Vector3.zero;
            SetInteractablesEnabled(false);

            Tween.LocalScale(checkMark.transform, scale, 0.3f, 0, Tween.EaseSpring, Tween.LoopType.None);

            CustomCoroutine.WaitThenExecute(0.5f, delegate
            {
                // The confirm only runs if the puzzle is still shown after the wait.
                if (puzzleParent.activeInHierarchy)
                {
                    OnConfirmPressed();
                }
            }, false);
        }

        private void OnFrameCursorEnter()
        {
            checkMarkFrame.color = highlightedColor;
        }

        private void OnFrameCursorExit()
        {
            checkMarkFrame.color = defaultColor;
        }
    }
}
