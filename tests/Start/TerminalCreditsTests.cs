/*
 * Tests for the in-game command-line terminal and for the credits displayer. Output reads the
 * terminal's lines, and Type submits one command and waits for the reply. The assertions show that
 * Output lists the newest line first, and that a command's echo comes after the lines it printed.
 * The credits test builds a minimal CreditsDisplayer scene and checks that ending the credits
 * early either loads Beta_End or requests a quit, depending on the beta flag.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    public class TerminalCreditsTests : EngineTest
    {
        internal static List<string> Output(CommandLineInterface terminal)
        {
            // Collects the text of every child PixelText whose name starts with "Output", in child
            // order.
            return terminal.GetComponentsInChildren<PixelText>().Where(t => t.name.StartsWith("Output")).Select(t => t.Text).ToList();
        }

        private static void Type(string line)
        {
            // The trailing newline submits the line. The 1.5 seconds give the terminal time to
            // print its reply.
            Input.TypeText(line + "\n");
            EngineHost.RunSeconds(1.5f);
        }

        [Fact]
        public void LsListsTheCurrentFolderOpenTellsFoldersFromFilesAndSaveOnlyTakesTheLog()
        {
            StartScene.RegisterScenes();
            LoadingScreenManager.LoadScene("GBC_Intro");
            // The terminal is read from the displayer's commandLineInterface field and enabled by
            // hand, so it accepts typed input. One frame then lets it start.
            CommandLineInterface terminal = Get<CommandLineInterface>(Object.FindObjectOfType<CommandLineTextDisplayer>(), "commandLineInterface");
            terminal.enabled = true;
            EngineHost.RunFrame();

            Type("ls");
            // After "ls" the second line is the game folder's name. It is taken from the output
            // rather than written out, and is reused with "_Data" appended to try opening a
            // folder.
            string gameFolder = Output(terminal)[1];
            Assert.Equal(new[] { "OLD_DATA", gameFolder, "ls" }, Output(terminal).Take(3));
            Type("cd OLD_DATA");
            // Removing kc.png leaves a "<DELETED>" entry in the next listing, in third place,
            // rather than dropping the line.
            Type("rm kc.png");
            Type("ls");
            Assert.Equal(new[] { "log.txt", "location.png", "<DELETED>", "karn-daus1593.png" }, Output(terminal).Take(4));
            Type("open " + gameFolder + "_Data");
            Assert.Equal("Not a file.", Output(terminal)[0]);
            Type("open location.png");
            Assert.Equal("Contents cannot be shown.", Output(terminal)[0]);
            Type("save log.txt");
            Assert.Equal("Saved log.txt", Output(terminal)[0]);
            // Saving notes.txt prints nothing new: the newest line is its echo, and below it is
            // the earlier "Saved log.txt".
            Type("save notes.txt");
            Assert.Equal(new[] { "save notes.txt", "Saved log.txt" }, Output(terminal).Take(2));
            Assert.Equal("CommandLine", SceneLoader.ActiveSceneName);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CreditsThatQuitAtTheEndLoadTheBetaEndSceneInABetaBuild(bool beta)
        {
            // The beta flag is set before the scene is built, and decides where the quit-at-end
            // credits lead.
            ScriptDefines.BETA_BUILD = beta;
            AudioController.Instance.SetLoopAndPlay("gbc_battle_magnificus");
            EngineHost.Build(() =>
            {
                // A bare credits scene is built with one entry, a credit prefab with Title, Name
                // and Link Text children, and quitApplicationAfterCompleted turned on.
                CreditsDisplayer credits = StartScene.Obj("Credits", null).AddComponent<CreditsDisplayer>();
                CreditsData data = ScriptableObject.CreateInstance<CreditsData>();
                data.credits.Add(new CreditEntry("Name", "Role"));
                Set(credits, "creditsData", data);
                GameObject credit = StartScene.Obj("Credit", null);
                foreach (string text in new[] { "Title", "Name", "Link" })
                {
                    StartScene.Obj(text, credit.transform).AddComponent<UnityEngine.UI.Text>();
                }
                Set(credits, "creditObj", EngineHost.MakePrefab(credit));
                Set(credits, "quitApplicationAfterCompleted", true);
            });
            EngineHost.RunSeconds(0.5f);

            // Escape ends the credits early. With quit-at-end on, exactly one of the two outcomes
            // is expected: Beta_End when beta, a quit request otherwise.
            Input.TapKey(KeyCode.Escape);
            EngineHost.RunSeconds(2f);

            Assert.Equal(beta, SceneLoader.ActiveSceneName == "Beta_End");
            Assert.Equal(!beta, EngineHost.QuitRequested);
            AssertNoEngineErrors();
        }
    }
}
