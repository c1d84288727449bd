using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The rule book lying on the table. It slides off while the book is held open and during
    /// special sequences, and back on afterwards.
    /// </summary>
    public class TableRuleBook : Singleton<TableRuleBook>
    {
        [SerializeField]
        private Animator anim;

        private bool onBoard;

        /// <summary>
        /// Does nothing when the book is already there. Immediate jumps to the end of the move.
        /// </summary>
        public void SetOnBoard(bool onBoard, bool immediate = false)
        {
            if (this.onBoard == onBoard)
            {
                return;
            }
            this.onBoard = onBoard;
            this.anim.Play(onBoard ? "enter" : "exit", 0, immediate ? 1f : 0f);
        }
    }
}
