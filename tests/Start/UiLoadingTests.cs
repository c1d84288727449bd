/*
 * Loads scenes through the loading-screen manager, or builds command-line text, terminal and
 * credits objects by hand. It then steps the engine clock and reads back PixelText rows to check
 * what is shown. Tests that go through the intro share LoadIntro, which registers the scenes and
 * asserts that the CommandLine scene is active before the intro arrives. Terminal tests type whole
 * lines through the input helper and wait a fixed 1.5 s for each reply. Rows are read by name
 * prefix: Line for loading output, Output for terminal replies.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The loading screen with its terminal text, the terminal behind Ctrl+C, and the credits roll.
    /// </summary>
    public class UiLoadingTests : EngineTest
    {
        /// <summary>
        /// Asking for GBC_Intro first lands on the CommandLine scene. The displayer found there is
        /// what the tests then drive.
        /// </summary>
        private static CommandLineTextDisplayer LoadIntro()
        {
            StartScene.RegisterScenes();
            LoadingScreenManager.LoadScene("GBC_Intro");
            Assert.Equal("CommandLine", SceneLoader.ActiveSceneName);
            return Object.FindObjectOfType<CommandLineTextDisplayer>();
        }

        private static List<string> Lines(Component parent, string prefix)
        {
            // Collects the text of every PixelText under the parent whose object name starts with
            // the prefix, in hierarchy order, so index 0 is the first row.
            return parent.GetComponentsInChildren<PixelText>().Where(t => t.name.StartsWith(prefix)).Select(t => t.Text).ToList();
        }

        private static void Type(string line)
        {
            // The trailing newline submits the line. The 1.5 s wait lets the reply print before
            // the next assertion.
            Input.TypeText(line + "\n");
            EngineHost.RunSeconds(1.5f);
        }

        [Fact]
        public void LoadingTextRunsLineByLineWithPercentLinesThenTheSceneLoads()
        {
            CommandLineTextDisplayer text = LoadIntro();
            EngineHost.RunSeconds(0.3f);
            // Early on, the first row shows the plain word, before any percentage appears.
            Assert.Equal("Loading", Lines(text, "Line")[0]);

            EngineHost.RunSeconds(1.2f);
            List<string> lines = Lines(text, "Line");
            // By 1.5 s the second row carries a one-decimal percentage, such as Loading - 42.0%,
            // and the scene has not switched yet.
            Assert.Matches(@"^Loading - \d+\.\d%$", lines[1]);
            Assert.Equal("CommandLine", SceneLoader.ActiveSceneName);

            // RunUntil counts frames, so 600 is about 10 s at 60 frames a second.
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "GBC_Intro", 600));
            AssertNoEngineErrors();
        }

        [Fact]
        public void ASegmentLongerThanTheRowsScrollsSoTheNewestLineIsOnTheLastRow()
        {
            CommandLineTextDisplayer text = null;
            // The displayer gets only two rows, so a three-line segment has to scroll.
            EngineHost.Build(() =>
            {
                text = new GameObject("CommandLineText").AddComponent<CommandLineTextDisplayer>();
                Set(text, "pixelTexts", new List<PixelText> { StartScene.Text("Line0", text.transform), StartScene.Text("Line1", text.transform) });
            });
            CommandLineTextSegment segment = ScriptableObject.CreateInstance<CommandLineTextSegment>();
            // A flat curve keeps the typing speed the same across the whole segment.
            segment.speedCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 0.5f));
            Set(segment, "lines", new[] { "a", "b", "c" }.Select(t => new CommandLineTextSegment.Line { text = t }).ToList());
            text.StartCoroutine(text.PlaySegment(segment));

            EngineHost.RunSeconds(1.2f);
            // After 1.2 s all three lines are out: a has scrolled off, and c sits on the last row.
            Assert.Equal(new[] { "b", "c" }, Lines(text, "Line"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void ScenesWithoutTerminalTextLoadThroughThePlainLoadingScene()
        {
            StartScene.RegisterScenes();
            LoadingScreenManager.LoadScene("Part1_Cabin");

            // Part1_Cabin has no terminal text, so the plain Loading scene comes first.
            // PreviousSceneName then confirms the load passed through it.
            Assert.Equal("Loading", SceneLoader.ActiveSceneName);
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "Part1_Cabin", 300));
            Assert.Equal("Loading", SceneLoader.PreviousSceneName);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CtrlCOpensTheTerminalWhichHoldsTheLoadingUntilContinue()
        {
            CommandLineTextDisplayer text = LoadIntro();
            CommandLineInterface terminal = Get<CommandLineInterface>(text, "commandLineInterface");
            EngineHost.RunSeconds(0.2f);
            // Both keys are held together for two frames, then released before the terminal is
            // checked.
            Input.SetKey(KeyCode.LeftControl, true);
            Input.SetKey(KeyCode.C, true);
            EngineHost.RunFrames(2);
            Input.SetKey(KeyCode.LeftControl, false);
            Input.SetKey(KeyCode.C, false);
            Assert.True(terminal.enabled);
            EngineHost.RunFrame();
            Assert.Equal("Type 'continue' to return to loading the game.", Lines(terminal, "Output")[0]);

            Type("help");
            // help lists its commands in this order, one per Output row.
            Assert.Equal(new[] { "save", "decode", "open", "rm", "ls", "cd", "echo", "help" }, Lines(terminal, "Output"));
            Type("echo hi there");
            Assert.Equal("hi there", Lines(terminal, "Output")[0]);
            Type("dir");
            Assert.Equal("'dir' is not a recognized internal or external command.", Lines(terminal, "Output")[0]);
            Type("cd OLD_DATA");
            Assert.StartsWith("FLOPPY DRIVE Z:\\OLD_DATA>", Get<PixelText>(terminal, "inputLine").Text);
            Type("cat log.txt");
            // cat is not in the help list, yet it yields an empty first row rather than the
            // not-recognized message.
            Assert.Equal("", Lines(terminal, "Output")[0]);
            Type("cd nowhere");
            Assert.Equal("Cannot find the specified path.", Lines(terminal, "Output")[0]);
            Type("rm OLD_DATA");
            // The refusal comes first, with the typed command on the row after it.
            Assert.Equal(new[] { "You cannot do that.", "rm OLD_DATA" }, Lines(terminal, "Output").Take(2));
            Type("rm savedata");
            // rm savedata asks for confirmation, and the answer y gets the reply checked below.
            Type("y");
            Assert.Equal("You are brave.", Lines(terminal, "Output")[0]);

            // Five seconds on, the scene is still CommandLine, so an open terminal keeps the load
            // waiting.
            EngineHost.RunSeconds(5f);
            Assert.Equal("CommandLine", SceneLoader.ActiveSceneName);
            Type("continue");
            Assert.False(terminal.enabled);
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "GBC_Intro", 600));
            // Unlike removing the game folder, continuing never sets the quit flag.
            Assert.False(EngineHost.QuitRequested);
            AssertNoEngineErrors();
        }

        [Fact]
        public void RemovingTheGameFolderQuitsTheGame()
        {
            CommandLineTextDisplayer text = LoadIntro();
            CommandLineInterface terminal = Get<CommandLineInterface>(text, "commandLineInterface");
            // Enabling the component directly opens the terminal without the Ctrl+C chord.
            terminal.enabled = true;
            EngineHost.RunFrame();

            // The game's own folder is the other entry of the root listing.
            Type("ls");
            // Row 1 of the ls output is that entry's name, and appending _Data names the folder
            // whose removal requests a quit.
            Type("rm " + TerminalCreditsTests.Output(terminal)[1] + "_Data");

            Assert.True(EngineHost.QuitRequested);
            AssertNoEngineErrors();
        }

        [Fact]
        public void FullScreenCreditsWaitForTheMusicBeatThenTheRollScrollsFasterWhileAKeyIsHeld()
        {
            // The track is started under the same name the beat event is fired on below.
            AudioController.Instance.SetLoopAndPlay("gbc_battle_magnificus");
            CreditsDisplayer credits = null;
            GameObject fullScreen = null;
            EngineHost.Build(() =>
            {
                credits = new GameObject("Credits").AddComponent<CreditsDisplayer>();
                CreditsData data = ScriptableObject.CreateInstance<CreditsData>();
                // The first entry is full-screen and the second plain, so both prefabs get used.
                data.credits.Add(new CreditEntry("Name", "Role") { fullScreen = true });
                data.credits.Add(new CreditEntry("Name", "Role"));
                Set(credits, "creditsData", data);
                Set(credits, "creditObj", Prefab("Credit"));
                Set(credits, "creditObjFullscreen", fullScreen = Prefab("FullScreenCredit"));
            });
            bool completed = false;
            credits.CreditsCompleted += () => completed = true;
            EngineHost.RunSeconds(1f);
            GameObject shown = credits.transform.GetChild(0).gameObject;
            Assert.True(shown.activeSelf);
            // Before the beat, the full-screen credit stays shown and the roll has not moved.
            Assert.Equal(0f, credits.transform.position.y);

            SonicBloom.Koreo.Koreographer.Instance.FireEvent("gbc_battle_magnificus", new SonicBloom.Koreo.KoreographyEvent("creditsbeat"));
            EngineHost.RunSeconds(0.5f);
            Assert.False(shown.activeSelf);
            float y = credits.transform.position.y;
            EngineHost.RunSeconds(1f);
            // After the beat, the full-screen credit hides and the roll climbs about 1 unit a
            // second, checked to one decimal.
            Assert.Equal(y + 1f, credits.transform.position.y, 1);

            Input.SetKey(KeyCode.Space, true);
            EngineHost.RunSeconds(1f);
            // Holding Space makes y gain 6 units over the next second, 7 in all from the sampled
            // point.
            Assert.Equal(y + 7f, credits.transform.position.y, 1);
            // CreditsCompleted must fire within 600 frames once the roll has run.
            Assert.True(EngineHost.RunUntil(() => completed, 600));
            AssertNoEngineErrors();
        }

        private static GameObject Prefab(string name)
        {
            // Builds a credit prefab whose Title, Name and Link children each carry a UI Text
            // component.
            GameObject obj = new GameObject(name);
            foreach (string text in new[] { "Title", "Name", "Link" })
            {
                GameObject child = new GameObject(text);
                child.transform.SetParent(obj.transform);
                child.AddComponent<UnityEngine.UI.Text>();
            }
            return EngineHost.MakePrefab(obj);
        }
    }
}
