/*
 * Runs a fake command prompt over a small in-memory directory tree and prints into a scrolling
 * history that keeps the newest line first. Pressing Enter on the keyboard handler calls
 * OnCommandEntered, which echoes the text and starts the ProcessCommand coroutine. That coroutine
 * disables typing, waits a random moment, picks a command by prefix and re-enables typing at the
 * end. Prompts inside a command detach EnterPressed, wait for EnteredInput and then re-attach
 * OnCommandEntered. PrintLine wraps and inserts lines, DisplayLines maps the history onto the
 * fixed output rows, and the "continue" command disables the component, which
 * CommandLineTextDisplayer waits for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace DiskCardGame
{
    public class CommandLineInterface : ManagedBehaviour
    {
        private void Start()
        {
            // Clears any leftover input before OnCommandEntered is subscribed.
            this.keyboardInput.Reset();
            this.keyboardInput.EnterPressed += OnCommandEntered;
            inputLine.SetColor(textColor);

            // The root has an empty name, so at the root the prompt reads "FLOPPY DRIVE Z:\>";
            // entries with null subDirs behave as files, so cd refuses them and ls prints nothing
            // for them.
            directoryTree = currentDir = new FakeDirectory("", new List<FakeDirectory>()
            {
                new FakeDirectory("Inscryption", new List<FakeDirectory>()
                {
                    new FakeDirectory("Inscryption_Data", new List<FakeDirectory>()
                    {
                        new FakeDirectory("SaveData", new List<FakeDirectory>()
                        {
                            new FakeDirectory("SaveData.gwsave", null),
                        }),
                    }),
                    new FakeDirectory("Inscryption.exe", null),
                }),
                new FakeDirectory("OLD_DATA", new List<FakeDirectory>()
                {
                    new FakeDirectory("8019109810293812203.jpg", null),
                    new FakeDirectory("9182344890109280129.png", null),
                    new FakeDirectory("barry_wilkinson_id.png", null),
                    new FakeDirectory("DCIM_99591901090221_AutoBackup.jpg", null),
                    new FakeDirectory("kaminski_logo.png", null),
                    new FakeDirectory("karn-daus1593.png", null),
                    new FakeDirectory("kc.png", null),
                    new FakeDirectory("location.png", null),
                    new FakeDirectory("log.txt", null),
                }),
            });

            PrintLine(Localization.Translate("Type 'continue' to return to loading the game."));
        }

        protected override void OnEnable()
        {
            // Text already on the output rows is appended to the end of the history, which makes
            // it the oldest entries, before the view resets to the newest line.
            foreach (var line in outputLines)
            {
                if (!string.IsNullOrEmpty(line.Text))
                    output.Add(line.Text);
            }
            scrollIndex = 0;
            DisplayLines();

            base.OnEnable();
        }

        public override void ManagedUpdate()
        {
            UpdateInput();

            // Scrolling is only possible when the history holds more lines than there are output
            // rows.
            if (output.Count > outputLines.Count)
            {
                if (InputButtons.GetButtonRepeating(Button.LookDown))
                {
                    // Because the history is newest-first, LookDown lowers the index toward the
                    // newest lines and stops at 0.
                    scrollIndex--;
                    if (scrollIndex < 0)
                        scrollIndex = 0;
                    DisplayLines();
                }
                else if (InputButtons.GetButtonRepeating(Button.LookUp))
                {
                    scrollIndex++;
                    // LookUp stops at Count - 2: with 10 lines the index caps at 8, leaving the
                    // two oldest lines, output[8] and output[9], on screen.
                    if (scrollIndex > output.Count - 2)
                        scrollIndex = output.Count - 2;
                    DisplayLines();
                }
            }
        }

        private void UpdateInput()
        {
            // The cursor blinks as sin(10·time) changes sign, so it is shown about half of each
            // cycle of roughly 0.63 seconds.
            string cursor = Mathf.Sin(Time.time * 10f) > 0 ? "_" : "";
            inputLine.SetText($"FLOPPY DRIVE Z:\\{currentDir.name}>{keyboardInput.KeyboardInput}{cursor}", false);
        }

        private void OnCommandEntered()
        {
            // Empty input is ignored; otherwise the text is echoed, processed, and the input is
            // cleared at once while the coroutine is still waiting.
            if (!string.IsNullOrEmpty(keyboardInput.KeyboardInput))
            {
                PrintLine(keyboardInput.KeyboardInput);
                StartCoroutine(ProcessCommand(keyboardInput.KeyboardInput));
                keyboardInput.Reset();
            }
        }

        private IEnumerator ProcessCommand(string input)
        {
            keyboardInput.enabled = false;
            yield return new WaitForSeconds(UnityEngine.Random.value * 0.5f);

            // Commands are matched by case-sensitive prefix in this order; only "continue" is
            // compared in lowercase against its translation.
            if (input.StartsWith("help"))
            {
                foreach (string command in COMMANDS_LIST)
                {
                    PrintLine(command);
                    yield return new WaitForSeconds(0.1f);
                }
            }
            else if (input.ToLowerInvariant().StartsWith(Localization.Translate("continue").ToLowerInvariant()))
            {
                // Disabling the component ends the session: CommandLineTextDisplayer's WaitUntil
                // on this component's enabled flag then lets its segment continue.
                this.enabled = false;
                output.Clear();
            }
            else if (input.StartsWith("echo "))
            {
                // Replace removes every "echo " in the text, not just the leading one.
                PrintLine(input.Replace("echo ", ""));
            }
            else if (input == "cd ..")
            {
                // "cd .." always goes back to the root, whatever the current depth.
                currentDir = directoryTree;
            }
            else if (input.StartsWith("cd "))
            {
                // The name is searched in the whole tree, not relative to the current folder, so
                // any folder can be entered from anywhere; "cd " with nothing after it matches the
                // root's empty name.
                var dir = GetDirWithName(directoryTree, input.Replace("cd ", ""));
                if (dir != null && dir.subDirs != null)
                    currentDir = dir;
                else
                    PrintLine(Localization.Translate("Cannot find the specified path."));
            }
            else if (input == "ls")
            {
                if (currentDir.subDirs != null)
                {
                    foreach (var dir in currentDir.subDirs)
                    {
                        PrintLine(dir.name);
                    }
                }
            }
            else if (input.StartsWith("cat ") || input.StartsWith("view ") || input.StartsWith("less ") || input.StartsWith("open "))
            {
                // All four prefixes are stripped from the argument, then the name is looked up
                // anywhere in the tree.
                var dir = GetDirWithName(directoryTree, input.Replace("cat ", "").Replace("view ", "").Replace("less ", "").Replace("open ", ""));
                // Only log.txt has viewable contents; folders report "Not a file." and other files
                // or unknown names report that contents cannot be shown.
                if (dir != null && dir.name == "log.txt")
                {
                    PrintLine(GetOldDataText());
                }
                else if (dir != null && dir.subDirs != null)
                {
                    PrintLine(Localization.Translate("Not a file."));
                }
                else
                {
                    PrintLine(Localization.Translate("Contents cannot be shown."));
                }
            }
            else if (input.StartsWith("decode ") || input.StartsWith("decrypt "))
            {
                // Only the exact argument log.txt starts decoding; any other argument prints
                // nothing.
                if (input.Replace("decode ", "").Replace("decrypt ", "") == "log.txt")
                {
                    // show password prompt
                    PrintLine(Localization.Translate("Enter cipher:"));
                    keyboardInput.enabled = true;
                    // Detaching the handler keeps the typed cipher from being run as a command;
                    // the coroutine instead waits for EnteredInput and re-attaches the handler
                    // afterwards.
                    keyboardInput.EnterPressed = null;
                    yield return new WaitUntil(() => keyboardInput.EnteredInput);

                    keyboardInput.EnterPressed += OnCommandEntered;

                    var oldDataText = GetOldDataText();
                    var padding = "";
                    // Only the text before the first newline is decrypted with the typed cipher as
                    // key; everything from that newline on is appended unchanged.
                    if (oldDataText.Contains("\n"))
                    {
                        var paddingPos = oldDataText.IndexOf("\n");
                        padding = oldDataText.Substring(paddingPos, oldDataText.Length - paddingPos);
                        oldDataText = oldDataText.Substring(0, paddingPos);
                    }

                    // The input source is the last saved text, so decoding an already decoded and
                    // saved log works on that decoded text.
                    var decodedText = SimpleCryptoUtil.Decrypt(oldDataText, keyboardInput.KeyboardInput);
                    currentOldDataText = decodedText + padding;

                    // The result is printed one line at a time so each line gets its own wrapping
                    // and click sound.
                    using (var reader = new StringReader(currentOldDataText))
                    {
                        string currentLine = string.Empty;
                        do
                        {
                            currentLine = reader.ReadLine();
                            if (currentLine != null)
                                PrintLine(currentLine);
                        } while (currentLine != null);
                    }
                    keyboardInput.Reset();
                }
            }
            else if (input.StartsWith("save "))
            {
                var fileName = input.Replace("save ", "");
                if (fileName == "log.txt")
                {
                    PrintLine("Saved log.txt");
                    // Saving makes the latest decode result the text that later views and decodes
                    // read.
                    savedOldDataText = currentOldDataText;
                }
            }
            else if (input.StartsWith("rm "))
            {
                var folderName = input.Replace("rm ", "");
                // Any name containing the top game folder's name, in any case, quits the
                // application.
                if (folderName.ToLowerInvariant().Contains("inscryption"))
                {
                    Application.Quit();
                }
                else if (folderName.ToLowerInvariant() == "old_data")
                {
                    // The first attempt shows a warning that is removed from the top of the
                    // history after 0.15 seconds; later attempts show only the refusal.
                    if (!didSpookyRmMessage)
                    {
                        PrintLine(Localization.Translate("You must not do that."));
                        yield return new WaitForSeconds(0.15f);
                        output.RemoveAt(0);
                        didSpookyRmMessage = true;
                    }

                    PrintLine(Localization.Translate("You cannot do that."));
                }
                else if (folderName.ToLowerInvariant() == "savedata")
                {
                    // This prompt only prints a reply for "y" or "n"; no files are touched.
                    PrintLine(Localization.Translate("Really delete all save data? (y/n)"));
                    keyboardInput.enabled = true;
                    keyboardInput.EnterPressed = null;
                    yield return new WaitUntil(() => keyboardInput.EnteredInput);

                    keyboardInput.EnterPressed += OnCommandEntered;
                    if (keyboardInput.KeyboardInput == "y")
                    {
                        PrintLine(Localization.Translate("You are brave."));
                    }
                    else if (keyboardInput.KeyboardInput == "n")
                    {
                        PrintLine(Localization.Translate("You are coward."));
                    }
                    keyboardInput.Reset();
                }
                else if (GetDirWithName(directoryTree, folderName) != null)
                {
                    var dir = GetDirWithName(directoryTree, folderName);
                    dir.name = "<DELETED>";
                    dir.subDirs = null;
                }
                else
                {
                    PrintLine(Localization.Translate("Cannot find the specified path."));
                }
            }
            else
            {
                PrintLine(GetOutputForMiscCommand(input));
            }

            keyboardInput.enabled = true;
        }

        private void PrintLine(string line)
        {
            CommandLineTextDisplayer.PlayCommandLineClickSound();
            // Long lines are split into 65-character chunks, each inserted at the front: a
            // 150-character line becomes chunks of 65, 65 and 20, with the 20-character tail
            // ending up as the newest entry.
            while (line.Length > MAX_LINE_LENGTH)
            {
                output.Insert(0, line.Substring(0, MAX_LINE_LENGTH));
                line = line.Remove(0, MAX_LINE_LENGTH);
            }
            output.Insert(0, line);

            // Any new line jumps the view back to the newest entry.
            scrollIndex = 0;
            DisplayLines();
        }

        private void DisplayLines()
        {
            // All rows are blanked first so rows beyond the remaining history stay empty.
            outputLines.ForEach(x => x.SetText("", false));
            // Row i shows output[i + scrollIndex]; with 10 lines, 4 rows and scrollIndex 3, rows
            // 0–3 show entries 3–6.
            for (int i = 0; i < Mathf.Min(output.Count - scrollIndex, outputLines.Count); i++)
            {
                outputLines[i].SetText(output[i + scrollIndex], false);
                outputLines[i].SetColor(textColor);
            }
        }

        /// <summary>
        /// Depth-first search that compares names case-insensitively and returns the first match,
        /// checking the node itself before its children; returns null when nothing matches.
        /// </summary>
        private FakeDirectory GetDirWithName(FakeDirectory root, string name)
        {
            if (root.name.ToLowerInvariant() == name.ToLowerInvariant())
            {
                return root;
            }
            else if (root.subDirs != null)
            {
                foreach (var dir in root.subDirs)
                {
                    var result = GetDirWithName(dir, name);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A few substrings get fixed replies, checked in order; anything else is reported as an
        /// unrecognized command quoting the input.
        /// </summary>
        private string GetOutputForMiscCommand(string input)
        {
            if (input.Contains("ponies"))
                return "Wrong game.";

            if (input.Contains("sarsaparilla"))
                return "Lionel wanted this.";

            if (input.Contains("lionel.exe"))
                return Localization.Translate("Go fish.");

            return string.Format(Localization.Translate("'{0}' is not a recognized internal or external command."), input);
        }

        private string GetOldDataText()
        {
            // When the current text is empty or null, both the current and saved copies are
            // reloaded from the Data/OLD_DATA resource, which undoes any earlier save.
            if (string.IsNullOrEmpty(currentOldDataText))
            {
                var textAsset = Resources.Load<TextAsset>("Data/OLD_DATA");
                savedOldDataText = currentOldDataText = textAsset.text;
            }
            // Views and decodes always read the saved copy, not the latest decode result.
            return savedOldDataText;
        }

        private class FakeDirectory
        {
            public FakeDirectory(string name, List<FakeDirectory> subDirs)
            {
                this.name = name;
                this.subDirs = subDirs;
            }

            public string name;
            public List<FakeDirectory> subDirs;
        }

        [SerializeField]
        private KeyboardInputHandler keyboardInput;

        [SerializeField]
        private GBC.PixelText inputLine;

        [SerializeField]
        private List<GBC.PixelText> outputLines;

        [SerializeField]
        private Color textColor;

        /// <summary>
        /// Number of newest history lines skipped when drawing; 0 shows the newest line on the
        /// first row.
        /// </summary>
        private int scrollIndex;
        /// <summary>
        /// Result of the last decode, or the loaded resource text before any decode.
        /// </summary>
        private string currentOldDataText;
        /// <summary>
        /// Text that view and decode commands read; only "save log.txt" or a reload changes it.
        /// </summary>
        private string savedOldDataText;

        private FakeDirectory directoryTree;
        private FakeDirectory currentDir;

        private const string ROOT_STRING = "FLOPPY DRIVE Z:";
        /// <summary>
        /// Row width in characters used by PrintLine when wrapping.
        /// </summary>
        private const int MAX_LINE_LENGTH = 65;
        /// <summary>
        /// Full history with the newest line at index 0.
        /// </summary>
        private List<string> output = new List<string>();
        /// <summary>
        /// Makes the OLD_DATA warning appear only once per component instance.
        /// </summary>
        private bool didSpookyRmMessage = false;

        private readonly List<string> COMMANDS_LIST = new List<string>()
        {
            "echo",
            "cd",
            "ls",
            "rm",
            "open",
            "decode",
            "save",
        };
    }
}
