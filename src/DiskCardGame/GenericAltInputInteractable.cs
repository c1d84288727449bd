/*
 * Forwards alternate select start and end to whatever handlers are set, passing itself, and does
 * nothing when none is set.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// An alternate-input interactable that only raises its delegates; callers pick its cursor.
    /// </summary>
    public class GenericAltInputInteractable : AlternateInputInteractable
    {
        /// <summary>
        /// Serialized so the cursor can be chosen in the inspector; SetCursorType changes it at
        /// runtime.
        /// </summary>
        [SerializeField]
        private CursorType cursorType;

        /// <summary>
        /// A plain Action property: assigning replaces any earlier handler, while += adds another.
        /// </summary>
        public Action<AlternateInputInteractable> AlternateSelectStarted { get; set; }

        public Action<AlternateInputInteractable> AlternateSelectEnded { get; set; }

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

        public override void AlternateSelectStart()
        {
            if (this.AlternateSelectStarted != null)
            {
                this.AlternateSelectStarted(this);
            }
        }

        public override void AlternateSelectEnd()
        {
            if (this.AlternateSelectEnded != null)
            {
                this.AlternateSelectEnded(this);
            }
        }

        /// <summary>
        /// After this, both selects do nothing until new handlers are assigned.
        /// </summary>
        public override void ClearDelegates()
        {
            this.AlternateSelectStarted = null;
            this.AlternateSelectEnded = null;
        }
    }
}
