/*
 * Each frame reads the characters typed since the last frame and folds them into KeyboardInput,
 * dispatching Enter to the EnterPressed callback. Reset clears both the text and the entered flag.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Collects typed text while enabled. Backspace removes the last character; Enter sets
    /// EnteredInput and calls EnterPressed. Typing again after Enter clears EnteredInput.
    /// </summary>
    public class KeyboardInputHandler : ManagedBehaviour
    {
        public Action EnterPressed;

        public string KeyboardInput
        {
            get;
            private set;
        } = "";

        public bool EnteredInput
        {
            get;
            private set;
        }

        public void Reset()
        {
            this.KeyboardInput = "";
            this.EnteredInput = false;
        }

        public override void ManagedUpdate()
        {
            // Characters are handled in the order typed, so several keys in one frame are all
            // applied.
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                {
                    // A backspace on empty text is ignored.
                    if (this.KeyboardInput.Length > 0)
                    {
                        this.KeyboardInput = this.KeyboardInput.Substring(0, this.KeyboardInput.Length - 1);
                    }
                }
                else if (c == '\n' || c == '\r')
                {
                    // Enter leaves KeyboardInput as it is. For example, typing "ab", Enter, then
                    // "c" gives "abc" with EnteredInput false again.
                    this.EnteredInput = true;
                    if (this.EnterPressed != null)
                    {
                        this.EnterPressed();
                    }
                }
                else if (!char.IsControl(c))
                {
                    this.EnteredInput = false;
                    this.KeyboardInput += c;
                }
            }
        }
    }
}
