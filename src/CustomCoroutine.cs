using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that has no behaviour of its own: delayed calls, calls that wait on a
/// condition, and on/off flicker sequences. The runner object is made on first use and kept
/// across scene loads.
/// </summary>
public class CustomCoroutine : MonoBehaviour
{
    public static CustomCoroutine Instance
    {
        get
        {
            if (CustomCoroutine.instance == null)
            {
                CustomCoroutine.instance = UnityEngine.Object.FindObjectOfType<CustomCoroutine>();
                if (CustomCoroutine.instance == null)
                {
                    GameObject gameObject = new GameObject("CustomCoroutine");
                    UnityEngine.Object.DontDestroyOnLoad(gameObject);
                    CustomCoroutine.instance = gameObject.AddComponent<CustomCoroutine>();
                }
            }
            return CustomCoroutine.instance;
        }
    }

    /// <summary>
    /// Calls the action after the given seconds. With waitIfPaused the wait goes on while the game
    /// is paused (real time), as the pause menu's actions need; otherwise it is in game time and
    /// stalls while paused (timeScale 0).
    /// </summary>
    public static void WaitThenExecute(float wait, Action action, bool waitIfPaused = true)
    {
        CustomCoroutine.Instance.StartCoroutine(CustomCoroutine.WaitThenExecuteSequence(wait, action, waitIfPaused));
    }

    /// <summary>
    /// Calls the action on the first frame the condition holds, checking once a frame starting
    /// now. The wait runs on the given behaviour, so it stops with it; null runs it on the shared
    /// runner.
    /// </summary>
    public static void WaitOnConditionThenExecute(Func<bool> condition, Action action, MonoBehaviour runner = null)
    {
        MonoBehaviour behaviour = (runner != null) ? runner : CustomCoroutine.Instance;
        behaviour.StartCoroutine(CustomCoroutine.WaitOnConditionSequence(condition, action));
    }

    /// <summary>
    /// Shows startOn's state at once, then toggles off and on again numFlickers times, each state
    /// lasting interval seconds, then ends in endOn's state and calls the callback.
    /// </summary>
    public static void FlickerSequence(Action on, Action off, bool startOn = false, bool endOn = true, float interval = 0.1f, int numFlickers = 3, Action callback = null)
    {
        CustomCoroutine.Instance.StartCoroutine(CustomCoroutine.FlickerSequenceRoutine(on, off, startOn, endOn, interval, numFlickers, callback));
    }

    private static IEnumerator WaitThenExecuteSequence(float wait, Action action, bool waitIfPaused)
    {
        if (waitIfPaused)
        {
            yield return new WaitForSecondsRealtime(wait);
        }
        else
        {
            yield return new WaitForSeconds(wait);
        }
        action();
        yield break;
    }

    private static IEnumerator WaitOnConditionSequence(Func<bool> condition, Action action)
    {
        yield return new WaitUntil(condition);
        action();
        yield break;
    }

    private static IEnumerator FlickerSequenceRoutine(Action on, Action off, bool startOn, bool endOn, float interval, int numFlickers, Action callback)
    {
        bool shown = startOn;
        CustomCoroutine.SetFlickerState(shown, on, off);
        for (int i = 0; i < numFlickers * 2; i++)
        {
            yield return new WaitForSeconds(interval);
            shown = !shown;
            CustomCoroutine.SetFlickerState(shown, on, off);
        }
        yield return new WaitForSeconds(interval);
        CustomCoroutine.SetFlickerState(endOn, on, off);
        if (callback != null)
        {
            callback();
        }
        yield break;
    }

    private static void SetFlickerState(bool shown, Action on, Action off)
    {
        if (shown)
        {
            on();
        }
        else
        {
            off();
        }
    }

    private static CustomCoroutine instance;
}
