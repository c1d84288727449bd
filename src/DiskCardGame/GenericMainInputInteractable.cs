using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A main-input interactable with no behaviour of its own: callers attach handlers to its
    /// delegates and pick its cursor.
    /// </summary>
    public class GenericMainInputInteractable : MainInputInteractable
    {
        [SerializeField]
        private CursorType cursorType;

        public override CursorType CursorType
        {
            get
            {
                return this.cursorType;
            }
        }

        public void SetCursorType(CursorType type)
        {
            this.cursorType = type;
        }
    }
}
