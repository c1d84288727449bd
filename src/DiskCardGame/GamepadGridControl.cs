/*
 * In gamepad mode each managed update reads at most one direction press and moves the row or
 * column index by one. The row index is clamped at once, while the column index is clamped later
 * by ShowSelection against the length of the current row. ShowSelection prunes destroyed entries
 * from that row and moves the InteractionCursor onto the selected entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Gamepad navigation over rows of interactables. In gamepad mode the Dir and Look buttons move
    /// the selection (left/right within a row, up/down between rows) and the cursor is placed on
    /// the selected interactable.
    /// </summary>
    public class GamepadGridControl : ManagedBehaviour
    {
        /// <summary>
        /// Serializable so the rows list can be filled in the inspector.
        /// </summary>
        [Serializable]
        public class Row
        {
            public Row(params InteractableBase[] interactables)
            {
                // Copies the arguments into a new list, so later changes to the passed array do
                // not reach the row.
                this.interactables = new List<InteractableBase>(interactables);
            }

            public List<InteractableBase> interactables = new List<InteractableBase>();
        }

        /// <summary>
        /// Returns the live list, so callers can add or remove rows; indices are only checked on
        /// the next move or SetRow.
        /// </summary>
        public List<GamepadGridControl.Row> Rows
        {
            get
            {
                return this.rows;
            }
        }

        /// <summary>
        /// Selects the first interactable of the given row.
        /// </summary>
        public void SetRow(int rowIndex)
        {
            // rowIndex is not checked here; out of range, ShowSelection does nothing until an up
            // or down press clamps it back.
            this.currentRow = rowIndex;
            this.currentColumn = 0;
            this.ShowSelection();
        }

        public override void ManagedUpdate()
        {
            if (this.rows.Count == 0 || !GamepadGridControl.InGamepadMode)
            {
                return;
            }
            // The else-if chain lets only one direction count per frame, taking up first, then
            // down, left and right.
            int rowChange = 0;
            int columnChange = 0;
            if (InputButtons.GetButtonDown(Button.DirUp) || InputButtons.GetButtonDown(Button.LookUp))
            {
                rowChange = -1;
            }
            else if (InputButtons.GetButtonDown(Button.DirDown) || InputButtons.GetButtonDown(Button.LookDown))
            {
                rowChange = 1;
            }
            else if (InputButtons.GetButtonDown(Button.DirLeft) || InputButtons.GetButtonDown(Button.LookLeft))
            {
                columnChange = -1;
            }
            else if (InputButtons.GetButtonDown(Button.DirRight) || InputButtons.GetButtonDown(Button.LookRight))
            {
                columnChange = 1;
            }
            if (rowChange != 0)
            {
                // Rows stop at the ends rather than wrapping: up from row 0 stays at row 0.
                this.currentRow = Mathf.Clamp(this.currentRow + rowChange, 0, this.rows.Count - 1);
            }
            if (columnChange != 0)
            {
                // Left unclamped here. At column 2 of a three-entry row, right gives 3, which
                // ShowSelection clamps back to 2.
                this.currentColumn += columnChange;
            }
            if (rowChange != 0 || columnChange != 0)
            {
                this.ShowSelection();
            }
        }

        private static bool InGamepadMode
        {
            get
            {
                return Singleton<GamepadInputHandler>.Instance != null && Singleton<GamepadInputHandler>.Instance.GamepadMode;
            }
        }

        /// <summary>
        /// Keeps the selection inside the current row and moves the cursor onto it. Nothing is
        /// selected while the row is empty.
        /// </summary>
        private void ShowSelection()
        {
            if (this.currentRow < 0 || this.currentRow >= this.rows.Count)
            {
                return;
            }
            List<InteractableBase> interactables = this.rows[this.currentRow].interactables;
            // Unity's null comparison also catches destroyed interactables, so they are removed
            // from the serialized row itself.
            interactables.RemoveAll((InteractableBase x) => x == null);
            if (interactables.Count == 0)
            {
                return;
            }
            // Also fits a column kept from another row: moving from column 4 to a two-entry row
            // selects column 1.
            this.currentColumn = Mathf.Clamp(this.currentColumn, 0, interactables.Count - 1);
            if (GamepadGridControl.InGamepadMode && Singleton<InteractionCursor>.Instance != null)
            {
                Singleton<InteractionCursor>.Instance.MatchWorldPosition(interactables[this.currentColumn].transform.position);
            }
        }

        [SerializeField]
        private List<GamepadGridControl.Row> rows = new List<GamepadGridControl.Row>();

        private int currentRow;

        private int currentColumn;
    }
}
