/*
 * Hosts the conduit puzzles in one window and brokers card and slot clicks. AssignConduitPanel
 * activates the puzzle matching a world panel and resets it. Selection flows through
 * OnCardSelected and OnSlotSelected. A late-update check starts the solved sequence, which hides
 * the window and then reports back to the panel.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;

namespace GBC
{
    public class ConduitPanelUI : GBCUIWindow
    {
        [SerializeField]
        private GameObject mainPanel;

        [SerializeField]
        private SpriteRenderer solvedBorder;

        [SerializeField]
        private List<ConduitPanelPuzzle> puzzles;

        public ConduitPanelPuzzle Puzzle { get; private set; }

        public ConduitPanelUICard SelectedCard { get; private set; }

        /// <summary>
        /// The world panel that opened the window; told on close whether it was solved.
        /// </summary>
        private TempleConduitPanelVolume currentPanel;

        public void AssignConduitPanel(TempleConduitPanelVolume panel)
        {
            currentPanel = panel;

            // Deactivates every puzzle first so only the indexed one is visible.
            puzzles.ForEach(x => x.gameObject.SetActive(false));
            Puzzle = puzzles[panel.PuzzleIndex];
            Puzzle.gameObject.SetActive(true);
            Puzzle.SetElementsEnabled(true);
            Puzzle.ShowSolved(false);
            solvedBorder.gameObject.SetActive(false);

            Puzzle.UpdateCircuits();
            SelectedCard = null;
        }

        protected override void OnShow()
        {
            mainPanel.SetActive(true);
        }

        protected override void OnHideEnd()
        {
            OnCardSelected(null);
            mainPanel.SetActive(false);

            // A window closed before solving lets the panel react through OnClosedNotSolved.
            if (!Puzzle.Solved)
            {
                currentPanel.OnClosedNotSolved();
            }
        }

        public override void ManagedLateUpdate()
        {
            if (Active)
            {
                // Pressing Select over anything but a card or slot drops the current selection.
                if (SelectedCard != null && ClickingOffSlotOrCard())
                {
                    OnCardSelected(null);
                }

                if (Puzzle != null && Puzzle.Solved)
                {
                    StartCoroutine(PuzzleSolvedSequence());
                }
            }

            base.ManagedLateUpdate();
        }

        public void OnCardSelected(ConduitPanelUICard card)
        {
            // Slotted cards can't be selected; they are removed by selecting their slot instead.
            if (card == null || !card.Slotted)
            {
                // deselect previously selected card
                if (SelectedCard != null)
                {
                    SelectedCard.SetSelected(false);
                    AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.5f);
                }

                // set new selected card
                if (card != null)
                {
                    card.SetSelected(true);
                    InteractionCursor.Instance.DefaultCursorType = CursorType.Place;

                    // On gamepad, the focus jumps to the slot row so the chosen card can be placed
                    // at once.
                    if (GamepadInputHandler.Instance.GamepadMode)
                    {
                        Puzzle.GetComponent<GamepadGridControl>().SetRow(0);
                    }
                }
                else
                {
                    InteractionCursor.Instance.DefaultCursorType = CursorType.Default;
                }

                SelectedCard = card;
            }
        }

        /// <summary>
        /// A filled slot gives its card back and recomputes circuits; an empty slot takes the
        /// selected card, if any.
        /// </summary>
        public void OnSlotSelected(ConduitPanelUISlot slot)
        {
            if (slot.Card != null)
            {
                slot.Card.Unslot();
                slot.Card = null;
                Puzzle.UpdateCircuits();
            }
            else if (SelectedCard != null)
            {
                SelectedCard.PlaceInSlot(slot);
                // Cleared before OnCardSelected(null), so the deselect sound doesn't play and only
                // the cursor resets; PlaceInSlot has already unselected the card.
                SelectedCard = null;
                OnCardSelected(null);
            }
        }

        private IEnumerator PuzzleSolvedSequence()
        {
            // Disables this component and the exit button for the sequence; enabled is restored
            // after the panel is marked solved.
            enabled = false;
            exitButton.SetEnabled(false);

            ShakeAll();
            Puzzle.ShowSolved(true);
            solvedBorder.gameObject.SetActive(true);

            yield return new WaitForSeconds(1.25f);

            yield return HideSequence();

            yield return new WaitForSeconds(0.5f);
            currentPanel.SetSolved();
            enabled = true;
        }

        /// <summary>
        /// True only on the frame Select is pressed while the cursor is over nothing or over
        /// something that is neither a card nor a slot.
        /// </summary>
        private bool ClickingOffSlotOrCard()
        {
            return InputButtons.GetButtonDown(Button.Select) &&
                (InteractionCursor.Instance.CurrentInteractable == null ||
                !(InteractionCursor.Instance.CurrentInteractable is ConduitPanelUICard) &&
                !(InteractionCursor.Instance.CurrentInteractable is ConduitPanelUISlot));
        }
    }
}
