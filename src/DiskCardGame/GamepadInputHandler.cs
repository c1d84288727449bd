/*
 * The mode is decided once per managed update, and a gamepad press in a frame outweighs any mouse
 * input in that same frame.
 */
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Tracks whether the player is using a gamepad: GamepadMode turns on when a gamepad button is
    /// pressed and off again when the mouse moves or is clicked.
    /// </summary>
    public class GamepadInputHandler : Singleton<GamepadInputHandler>
    {
        public bool GamepadMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Keeps tracking while FrameLoopManager has iteration disabled, so switching input works
        /// inside the pause menu.
        /// </summary>
        public override bool UpdateWhenPaused
        {
            get
            {
                return true;
            }
        }

        public override void ManagedUpdate()
        {
            Vector3 mousePosition = Input.mousePosition;
            // Checked before the mouse, so a gamepad press wins even if the mouse also moved this
            // frame.
            if (this.GamepadButtonPressed())
            {
                this.GamepadMode = true;
            }
            else if ((mousePosition - this.lastMousePosition).sqrMagnitude > 0f || Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1))
            {
                this.GamepadMode = false;
            }
            // Saved every update, even after a gamepad press, so only mouse movement after this
            // frame can end gamepad mode.
            this.lastMousePosition = mousePosition;
        }

        private bool GamepadButtonPressed()
        {
            foreach (KeyCode key in GAMEPAD_BUTTONS)
            {
                if (Input.GetKeyDown(key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only these joystick buttons turn gamepad mode on; other buttons and stick movement leave
        /// the mode as it is.
        /// </summary>
        private static readonly KeyCode[] GAMEPAD_BUTTONS = new KeyCode[]
        {
            KeyCode.JoystickButton0,
            KeyCode.JoystickButton1,
            KeyCode.JoystickButton2,
            KeyCode.JoystickButton3,
            KeyCode.JoystickButton6,
            KeyCode.JoystickButton7
        };

        private Vector3 lastMousePosition;
    }
}
