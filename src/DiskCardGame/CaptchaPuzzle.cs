/*
 * Drives a multi-phase on-screen puzzle. A host calls Initialize with the input interactables; the
 * puzzle wires its confirm button and lets the subclass wire the rest. Each confirm press asks the
 * subclass whether the current phase is solved. A correct answer advances puzzleProgress and calls
 * UpdatePuzzleProgress to show the next phase, until the last phase swaps to the completed icon
 * and invokes the completion callback. A wrong answer flashes the incorrect icon and resets
 * progress to zero. Subclasses supply the phase count, the check and the per-phase refresh, and
 * share the enable, flicker and sound helpers; Cleanup flickers the screen off and destroys it.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame
{
    public abstract class CaptchaPuzzle : ManagedBehaviour
    {
        [SerializeField] private GameObject contentParent;
        [SerializeField] protected GameObject puzzleParent;
        [SerializeField] private GameObject completedIcon;
        [SerializeField] private GameObject incorrectIcon;
        [SerializeField] private SpriteRenderer confirmButtonFrame;
        [SerializeField] private TextMeshPro confirmButtonText;
        [SerializeField] protected Color defaultColor;
        [SerializeField] protected Color highlightedColor;

        /// <summary>
        /// The same list passed to Initialize, so the indices the subclasses wire match the ones
        /// the host prefab provides.
        /// </summary>
        protected List<GenericMainInputInteractable> interactables;
        /// <summary>
        /// Zero-based index of the current phase. OnConfirmPressed keeps it within 0 to NumPhases -
        /// 1 and resets it to 0 on a wrong answer.
        /// </summary>
        protected int puzzleProgress;

        private GenericMainInputInteractable confirmInteractable;
        private Action completionCallback;
        /// <summary>
        /// PlaySound reads this position, so Initialize or ShowCompleted must set it before any
        /// sound plays.
        /// </summary>
        private Transform interactablesParent;

        protected abstract int NumPhases { get; }
        protected abstract void OnInitialize(List<GenericMainInputInteractable> interactables);
        protected abstract bool SolutionIsCorrect();
        protected abstract void UpdatePuzzleProgress();

        private void Start()
        {
            CustomCoroutine.FlickerSequence(delegate
            {
                contentParent.SetActive(true);
            }, delegate
            {
                contentParent.SetActive(false);
            }, false, true, 0.05f, 3, null);
        }

        /// <summary>
        /// References are stored first because PlayScreenOnSound at the end reads
        /// interactablesParent. Both icons are hidden so the puzzle content is what shows.
        /// </summary>
        public void Initialize(List<GenericMainInputInteractable> interactables, Transform interactablesParent, Action completionCallback)
        {
            this.interactables = interactables;
            this.interactablesParent = interactablesParent;
            this.completionCallback = completionCallback;

            completedIcon.SetActive(false);
            incorrectIcon.SetActive(false);

            // The confirm button is wired only when the prefab has a frame for it;
            // interactables[0] is then the confirm input. A subclass that also uses index 0 adds
            // its handlers to the same object, and both sets run.
            if (confirmButtonFrame != null)
            {
                confirmInteractable = interactables[0];
                confirmInteractable.CursorSelectStarted += (MainInputInteractable i) => { OnConfirmPressed(); };
                confirmInteractable.CursorEntered += (MainInputInteractable i) => { OnConfirmCursorEnter(); };
                confirmInteractable.CursorExited += (MainInputInteractable i) => { OnConfirmCursorExit(); };
            }

            // Subclass wiring runs after the confirm handlers are attached, and it sees the same
            // list.
            OnInitialize(interactables);
            PlayScreenOnSound();
        }

        /// <summary>
        /// Shows the completed icon in place of the puzzle without wiring any input. It is used at
        /// the end of the last phase and when a host opens an already-solved puzzle.
        /// </summary>
        public void ShowCompleted(Transform interactablesParent)
        {
            this.interactablesParent = interactablesParent;
            puzzleParent.SetActive(false);
            completedIcon.SetActive(true);
            PlayScreenOnSound();
        }

        /// <summary>
        /// The delayed destroy gives the flicker time to play before the object is removed.
        /// </summary>
        public void Cleanup()
        {
            CustomCoroutine.FlickerSequence(delegate
            {
                contentParent.SetActive(true);
            }, delegate
            {
                contentParent.SetActive(false);
            }, true, false, 0.05f, 3, null);

            PlayScreenOffSound();
            Destroy(gameObject, 3f);
        }

        /// <summary>
        /// Input is disabled before the callback so no further presses arrive while the host
        /// reacts. The callback may be null.
        /// </summary>
        protected void Complete()
        {
            SetInteractablesEnabled(false);
            completionCallback?.Invoke();
        }

        protected void SetInteractablesEnabled(bool enabled)
        {
            interactables.ForEach(delegate (GenericMainInputInteractable x)
            {
                x.SetEnabled(enabled);
            });
        }

        /// <summary>
        /// Hides the puzzle behind the incorrect icon for a two-step flicker, then restores it in
        /// the flicker's end callback.
        /// </summary>
        protected void FlashIncorrect()
        {
            puzzleParent.SetActive(false);
            incorrectIcon.SetActive(true);
            CustomCoroutine.FlickerSequence(delegate
            {
                contentParent.SetActive(true);
            }, delegate
            {
                contentParent.SetActive(false);
            }, true, true, 0.075f, 2, delegate
            {
                // The bool cast on a Unity object is false once it is destroyed, so a puzzle torn
                // down during the flicker is left alone.
                if ((bool)puzzleParent)
                {
                    puzzleParent.SetActive(true);
                    incorrectIcon.SetActive(false);
                }
            });
        }

        protected void FlickerPuzzle(int numFlickers)
        {
            CustomCoroutine.FlickerSequence(delegate
            {
                puzzleParent.SetActive(true);
            }, delegate
            {
                puzzleParent.SetActive(false);
            }, true, true, 0.05f, numFlickers, null);
        }

        /// <summary>
        /// Also resets the highlight colors, so a button hidden while the cursor was on it
        /// reappears unhighlighted.
        /// </summary>
        protected void SetConfirmButtonActive(bool active)
        {
            confirmButtonText.gameObject.SetActive(active);
            confirmButtonFrame.gameObject.SetActive(active);

            if (confirmInteractable != null)
            {
                confirmInteractable.gameObject.SetActive(active);
                OnConfirmCursorExit();
            }
        }

        /// <summary>
        /// Input is disabled during the 0.1 second wait so a second press cannot start another
        /// check. With NumPhases 3, correct presses move progress from 0 to 1 and from 1 to 2, and
        /// a correct press at 2 finishes the puzzle.
        /// </summary>
        protected void OnConfirmPressed()
        {
            PlayInteractSound();

            if (SolutionIsCorrect())
            {
                SetInteractablesEnabled(false);
                CustomCoroutine.WaitThenExecute(0.1f, delegate
                {
                    if (puzzleProgress == NumPhases - 1)
                    {
                        ShowCompleted(interactablesParent);
                        Complete();
                        PlayCompleteSound();
                    }
                    else
                    {
                        FlickerPuzzle(2);

                        puzzleProgress++;
                        // The clamp keeps progress a valid index for the subclasses' per-phase
                        // lists.
                        puzzleProgress = Mathf.Min(puzzleProgress, NumPhases - 1);

                        UpdatePuzzleProgress();
                        SetInteractablesEnabled(true);

                        PlayCorrectSound();
                    }
                }, false);
            }
            else
            {
                FlashIncorrect();
                PlayIncorrectSound();

                // A wrong answer on any phase restarts from the first one. For example, failing
                // phase 2 of 3 sends progress back to 0 and reloads phase 0's content.
                puzzleProgress = 0;
                UpdatePuzzleProgress();
                SetInteractablesEnabled(true);
            }
        }

        protected void PlayInteractSound()
        {
            PlaySound("holomap_node_mouseover");
        }

        private void PlayCompleteSound()
        {
            PlaySound("holomap_node_pickup");
        }

        private void PlayCorrectSound()
        {
            PlaySound("holomap_change_areas");
        }

        private void PlayIncorrectSound()
        {
            PlaySound("holomap_encounter_select");
        }

        private void PlayScreenOnSound()
        {
            PlaySound("p03_change_face", 0.5f);
        }

        private void PlayScreenOffSound()
        {
            PlaySound("holomap_power_off", 0.5f);
        }

        /// <summary>
        /// Every sound plays in 3D at the interactables parent's position, on the exploration
        /// effects mixer group.
        /// </summary>
        private void PlaySound(string id, float volume = 1f)
        {
            AudioController.Instance.PlaySound3D(id, MixerGroup.ExplorationSFX, interactablesParent.position, volume);
        }

        #region Confirm Button

        private void OnConfirmCursorEnter()
        {
            confirmButtonFrame.color = highlightedColor;
            confirmButtonText.color = highlightedColor;
        }

        private void OnConfirmCursorExit()
        {
            confirmButtonFrame.color = defaultColor;
            confirmButtonText.color = defaultColor;
        }

        #endregion
    }
}
