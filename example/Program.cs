/*
 * A console driver for the start scene: Main loads it, then alternates between one typed command
 * and a burst of frames. Do maps each command to a key tap, a scene call or a button click.
 * RunUntilIdle then runs frames, and after each frame PrintChanges compares what Screen reports
 * with the last printed values in shown and prints only the parts that differ, plus new engine
 * errors. The shown dictionary and errorsShown persist across commands, so each change or error is
 * printed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using GBC;
using Tests.Start;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part of the start: builds the start scene, runs frames, turns console lines into key presses and
/// clicks, and prints what the screen shows as it changes. Ends at the end of input or when the game quits.
/// </summary>
public static class Program
{
    private const string HELP = "Commands: start (the intro's start button), enter (any key), 1-5 or a card name (play that menu card),\n"
        + "  yes / no (answer a prompt), gameplay / video / audio (options tabs), esc (back from a card; else chapter select:\n"
        + "  1-5 picks a chapter, exit chapter select), back, wait, help, exit";

    /// <summary>
    /// Last printed text per screen part, keyed by the names Screen yields. A missing key reads as
    /// null, so a part that has never appeared is never printed.
    /// </summary>
    private static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

    /// <summary>
    /// Count of EngineHost.Errors entries printed so far; PrintChanges resumes printing from this
    /// index.
    /// </summary>
    private static int errorsShown;

    public static void Main()
    {
        StartScene.Load();
        Console.WriteLine(HELP);
        RunUntilIdle();
        string line;
        // Input is read only between idle bursts. The loop also ends when the game asks to quit or
        // when standard input closes and ReadLine returns null.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Only the whole line "exit" ends the program here, so "exit chapter select" still
            // reaches Do.
            line = line.Trim().ToLowerInvariant();
            if (line == "exit")
            {
                break;
            }
            Console.WriteLine("> " + line);
            Do(line);
            RunUntilIdle();
        }
        Console.WriteLine(EngineHost.QuitRequested ? "The game quit." : "End of input.");
    }

    private static void Do(string command)
    {
        // Scene commands need the start scene to be active. Elsewhere scene is null, and only the
        // key taps, wait and help do anything.
        StartScene scene = SceneManager.GetActiveScene().name == SceneLoader.StartSceneName ? StartScene.Current : null;
        int index = Array.FindIndex(StartScene.CARDS, c => c.title.ToLowerInvariant() == command);
        // A number replaces any card-name match with number - 1, so "2" gives index 1 and "0"
        // gives -1, which no card accepts. A failed parse leaves number at 0.
        if (int.TryParse(command, out int number))
        {
            index = number - 1;
        }
        string[] tabs = { "gameplay", "video", "audio" };
        // Branch order sets priority: while chapter select is open, numbers and yes/no reach its
        // buttons before the card and text-box checks. An empty line counts as enter.
        if (command == "enter" || command == "")
        {
            Input.TapKey(KeyCode.Return);
        }
        else if (command == "esc")
        {
            Input.TapKey(KeyCode.Escape);
        }
        else if (command == "back")
        {
            Input.TapKey(KeyCode.Backspace);
        }
        else if (command == "wait")
        {
            EngineHost.RunSeconds(30f);
        }
        else if (command == "help")
        {
            Console.WriteLine(HELP);
        }
        else if (scene == null)
        {
            Console.WriteLine("(nothing to click here)");
        }
        else if (scene.ChapterSelect.gameObject.activeInHierarchy && number >= 1 && number <= scene.ChapterButtons.Count)
        {
            scene.ChapterButtons[number - 1].onClick.Invoke();
        }
        else if (scene.ChapterSelect.gameObject.activeInHierarchy && (command == "yes" || command == "no" || command == "exit chapter select"))
        {
            (command == "yes" ? scene.ChapterConfirm : command == "no" ? scene.ChapterCancel : scene.ChapterSelect.transform.Find("Exit").GetComponent<UnityEngine.UI.Button>()).onClick.Invoke();
        }
        else if (command == "start")
        {
            scene.PressStartButton();
        }
        else if (index >= 0 && index < scene.Cards.Count)
        {
            scene.PlayCard(scene.Cards[index]);
        }
        else if (command == "yes" || command == "no")
        {
            StartScene.Click(command == "yes" ? scene.Choice1 : scene.Choice2);
        }
        else if (Array.IndexOf(tabs, command) >= 0)
        {
            // A tab's position in tabs picks the same position in scene.Tabs, so "audio" clicks
            // Tabs[2].
            StartScene.Click(scene.Tabs[Array.IndexOf(tabs, command)]);
        }
        else
        {
            Console.WriteLine("(unknown command; type help)");
        }
    }

    /// <summary>
    /// Runs frames until nothing shown has changed for ten seconds of game time (two minutes at most).
    /// </summary>
    private static void RunUntilIdle()
    {
        float lastChange = Time.unscaledTime;
        float start = Time.unscaledTime;
        // Example: if the last change prints 4 s after the start, the loop ends near 14 s. A
        // screen that keeps changing is cut off at 120 s.
        while (Time.unscaledTime - lastChange < 10f && Time.unscaledTime - start < 120f && !EngineHost.QuitRequested)
        {
            EngineHost.RunFrame();
            if (PrintChanges())
            {
                lastChange = Time.unscaledTime;
            }
        }
    }

    private static bool PrintChanges()
    {
        bool changed = false;
        // The engine logs what a script throws and goes on.
        for (; errorsShown < EngineHost.Errors.Count; errorsShown++)
        {
            Console.WriteLine("error: " + EngineHost.Errors[errorsShown]);
        }
        foreach (KeyValuePair<string, string> item in Screen())
        {
            // Because a missing entry reads as null, a part that is null on its first look is not
            // printed. A part that later returns to null prints as "-".
            shown.TryGetValue(item.Key, out string before);
            if (before != item.Value)
            {
                shown[item.Key] = item.Value;
                Console.WriteLine($"[{Time.unscaledTime,6:0.00}s] {item.Key}: {item.Value ?? "-"}");
                changed = true;
            }
        }
        return changed;
    }

    /// <summary>
    /// What the screen shows now, by part.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, string>> Screen()
    {
        // Every part is yielded on every call, in a fixed order, with null meaning the part is not
        // shown.
        string sceneName = SceneManager.GetActiveScene().name;
        yield return Pair("scene", sceneName);
        StartScene s = StartScene.Current;
        bool start = sceneName == SceneLoader.StartSceneName && s != null;
        yield return Pair("intro", !start || !s.FirstPlay.gameObject.activeSelf ? null
            : s.StartButton.gameObject.activeSelf ? "a start button (type: start)" : s.Subtitles.activeSelf ? "subtitles" : "playing");
        yield return Pair("title", start && s.Title.gameObject.activeInHierarchy ? "the game's title " + s.Title.CurrentStateName : null);
        yield return Pair("press start", start && s.PressStart.gameObject.activeInHierarchy ? "PRESS ANY KEY (type: enter)" : null);
        yield return Pair("menu", start && s.Menu.gameObject.activeInHierarchy
            ? string.Join("  ", s.Cards.Select((c, i) => (i + 1) + " " + c.TitleText + (c.Locked ? " (locked)" : ""))) : null);
        yield return Pair("menu title", start && s.Menu.gameObject.activeInHierarchy && s.MenuTitle.sprite != null ? s.MenuTitle.sprite.name : null);
        yield return Pair("selected card", start && s.Menu.SelectedCard != null ? s.Menu.SelectedCard.TitleText + (s.Menu.CardInSlot ? " (in the slot)" : "") : null);
        yield return Pair("camcorder", start && s.ChapterSelect.gameObject.activeInHierarchy
            ? "chapter select" + (s.ChapterConfirm.gameObject.activeInHierarchy ? ", start a new save at this chapter? (yes/no)" : "")
            : start && s.FootageMenu.gameObject.activeInHierarchy ? "footage menu" : null);
        yield return Pair("glitch", start && s.GlitchOverlay.activeInHierarchy ? "the screen glitches" : null);
        // When no tab group is active, FindIndex gives -1 and Find gives null, which prints as
        // "tab -1: ".
        yield return Pair("options", start && s.OptionsObject.activeInHierarchy
            ? "open, tab " + s.TabGroups.FindIndex(g => g.activeSelf) + ": " + s.TabGroups.Find(g => g.activeSelf)?.name : null);
        yield return Pair("text box", start && s.Choice1.gameObject.activeInHierarchy ? StartScene.Shown(s.TextBoxText.Text)
            + "  yes: " + s.Choice1.GetComponentInChildren<PixelText>().Text + " / no: " + s.Choice2.GetComponentInChildren<PixelText>().Text : null);
        // Credits and terminal are looked up in any scene, not only the start scene.
        CreditsDisplayer credits = UnityEngine.Object.FindObjectOfType<CreditsDisplayer>();
        // Only non-empty credit texts whose world y position is within 5 units of zero are joined.
        yield return Pair("credits", credits == null ? null : string.Join(" | ", credits.GetComponentsInChildren<UnityEngine.UI.Text>()
            .Where(t => Mathf.Abs(t.transform.position.y) < 5f && t.text != "").Select(t => t.text)) + " (esc ends)");
        CommandLineTextDisplayer terminal = UnityEngine.Object.FindObjectOfType<CommandLineTextDisplayer>();
        yield return Pair("terminal", terminal == null ? null
            : string.Join(" | ", terminal.GetComponentsInChildren<PixelText>().Select(t => t.Text).Where(t => t != "")));
    }

    private static KeyValuePair<string, string> Pair(string key, string value)
    {
        return new KeyValuePair<string, string>(key, value);
    }
}
