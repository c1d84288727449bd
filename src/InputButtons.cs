using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the abstract buttons from the engine's input. Select is the left mouse button or
/// Return, AltSelect the right mouse button, Cancel Backspace, Menu Escape, AltMenu Tab, EndTurn
/// Space, the Look buttons the arrow keys and the Dir buttons W/A/S/D. Gamepad buttons 0 to 3 and
/// 6 to 7 serve as Select, Cancel, AltSelect, EndTurn, AltMenu and Menu. Scroll and ScrollWheel
/// are both the "ScrollWheel" axis.
/// </summary>
public static class InputButtons
{
    public static bool GetButton(Button button)
    {
        foreach (KeyCode key in InputButtons.GetKeys(button))
        {
            if (Input.GetKey(key))
            {
                return true;
            }
        }
        return false;
    }

    public static bool GetButtonDown(Button button)
    {
        foreach (KeyCode key in InputButtons.GetKeys(button))
        {
            if (Input.GetKeyDown(key))
            {
                return true;
            }
        }
        return false;
    }

    public static bool GetButtonUp(Button button)
    {
        foreach (KeyCode key in InputButtons.GetKeys(button))
        {
            if (Input.GetKeyUp(key))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True on the frame the button goes down, then, while it is held, once after
    /// REPEAT_DELAY seconds and every REPEAT_INTERVAL seconds after that (real time). Every caller
    /// in the same frame gets the same answer.
    /// </summary>
    public static bool GetButtonRepeating(Button button)
    {
        int frame = Time.frameCount;
        if (InputButtons.repeatFrames.TryGetValue(button, out int lastFrame) && lastFrame == frame)
        {
            return InputButtons.repeatResults[button];
        }
        bool result = false;
        if (InputButtons.GetButtonDown(button))
        {
            result = true;
            InputButtons.nextRepeatTimes[button] = Time.unscaledTime + REPEAT_DELAY;
        }
        else if (InputButtons.GetButton(button) && InputButtons.nextRepeatTimes.TryGetValue(button, out float nextRepeatTime) && Time.unscaledTime >= nextRepeatTime)
        {
            result = true;
            InputButtons.nextRepeatTimes[button] = Time.unscaledTime + REPEAT_INTERVAL;
        }
        InputButtons.repeatFrames[button] = frame;
        InputButtons.repeatResults[button] = result;
        return result;
    }

    /// <summary>
    /// The scroll buttons read the wheel axis; any other button reads 1 while held and 0 otherwise.
    /// </summary>
    public static float GetAxis(Button button)
    {
        if (button == Button.Scroll || button == Button.ScrollWheel)
        {
            return Input.GetAxis(SCROLL_WHEEL_AXIS);
        }
        return InputButtons.GetButton(button) ? 1f : 0f;
    }

    private static KeyCode[] GetKeys(Button button)
    {
        switch (button)
        {
            case Button.Select:
                return new KeyCode[] { KeyCode.Mouse0, KeyCode.Return, KeyCode.JoystickButton0 };
            case Button.AltSelect:
                return new KeyCode[] { KeyCode.Mouse1, KeyCode.JoystickButton2 };
            case Button.Cancel:
                return new KeyCode[] { KeyCode.Backspace, KeyCode.JoystickButton1 };
            case Button.Menu:
                return new KeyCode[] { KeyCode.Escape, KeyCode.JoystickButton7 };
            case Button.AltMenu:
                return new KeyCode[] { KeyCode.Tab, KeyCode.JoystickButton6 };
            case Button.EndTurn:
                return new KeyCode[] { KeyCode.Space, KeyCode.JoystickButton3 };
            case Button.LookUp:
                return new KeyCode[] { KeyCode.UpArrow };
            case Button.LookDown:
                return new KeyCode[] { KeyCode.DownArrow };
            case Button.LookLeft:
                return new KeyCode[] { KeyCode.LeftArrow };
            case Button.LookRight:
                return new KeyCode[] { KeyCode.RightArrow };
            case Button.DirUp:
                return new KeyCode[] { KeyCode.W };
            case Button.DirDown:
                return new KeyCode[] { KeyCode.S };
            case Button.DirLeft:
                return new KeyCode[] { KeyCode.A };
            case Button.DirRight:
                return new KeyCode[] { KeyCode.D };
            default:
                return new KeyCode[0];
        }
    }

    private const float REPEAT_DELAY = 0.4f;

    private const float REPEAT_INTERVAL = 0.1f;

    private const string SCROLL_WHEEL_AXIS = "ScrollWheel";

    private static readonly Dictionary<Button, float> nextRepeatTimes = new Dictionary<Button, float>();

    private static readonly Dictionary<Button, int> repeatFrames = new Dictionary<Button, int>();

    private static readonly Dictionary<Button, bool> repeatResults = new Dictionary<Button, bool>();
}
