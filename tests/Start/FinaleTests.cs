/*
 * Drives the finale deletion canvas and the demo-only screens through simulated frames and checks
 * what they show. MakeDeletionCanvas builds the canvas once, registers it as the resource the
 * start screen loads, and instantiates that resource as the game would. Each deletion test reads
 * the main window's texts and bar back through reflection helpers, with BarWidth measuring fill
 * progress. The demo tests advance game time, then check the active scene and whether components
 * destroyed themselves.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    public class FinaleTests : EngineTest
    {
        /// <summary>
        /// GetRawConstantValue reads a literal field, so FAKE_FILE_PATH must stay a const, or this
        /// static initializer throws and no test in the class can run.
        /// </summary>
        private static readonly string FAKE_PATH = (string)typeof(FinaleDeletionWindowManager).GetField("FAKE_FILE_PATH", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetRawConstantValue();

        private static GameObject Child(GameObject parent, string name)
        {
            // UI children need a RectTransform so sizeDelta and anchoredPosition mean something,
            // and SetParent with worldPositionStays false keeps their local layout as built.
            GameObject child = new GameObject(name);
            child.AddComponent<RectTransform>();
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// A deletion window as the canvas prefab holds it: file and header texts, a 200-wide bar.
        /// </summary>
        private static FinaleDeletionWindow BuildWindow(GameObject obj)
        {
            // The main window child already got a RectTransform from Child, while the bare pop-up
            // object did not, so the component is added only when it is absent.
            if (obj.GetComponent<RectTransform>() == null)
            {
                obj.AddComponent<RectTransform>();
            }
            FinaleDeletionWindow window = obj.AddComponent<FinaleDeletionWindow>();
            Set(window, "fileText", Child(obj, "File").AddComponent<TextMeshProUGUI>());
            Set(window, "headerText", Child(obj, "Header").AddComponent<TextMeshProUGUI>());
            Set(window, "headerTextShadow", Child(obj, "HeaderShadow").AddComponent<TextMeshProUGUI>());
            Image bar = Child(obj, "Bar").AddComponent<Image>();
            // The full bar is 200 wide, so a fill fraction f should show as width 200 × f; the
            // first test's half target shows as 100.
            bar.rectTransform.sizeDelta = new Vector2(200f, 10f);
            Set(window, "barImage", bar);
            Set(window, "shineImage", Child(obj, "Shine").AddComponent<Image>());
            return window;
        }

        /// <summary>
        /// The finale deletion canvas, registered where the start screen loads it and made there.
        /// </summary>
        private static FinaleDeletionWindowManager MakeDeletionCanvas()
        {
            // The first build makes the prefab and registers it, and the second instantiates from
            // ResourceBank, so the tests exercise the same load path as the start screen.
            EngineHost.Build(() =>
            {
                GameObject popUp = new GameObject("DeletionWindow");
                BuildWindow(popUp);
                EngineHost.MakePrefab(popUp);
                GameObject canvas = new GameObject("FinaleDeletionCanvas");
                FinaleDeletionWindowManager manager = canvas.AddComponent<FinaleDeletionWindowManager>();
                GameObject main = Child(canvas, "MainWindow");
                Set(manager, "mainWindow", BuildWindow(main));
                main.GetComponent<RectTransform>().anchoredPosition = new Vector2(10f, 20f);
                Set(manager, "windowPrefab", popUp);
                // With a flat curve at 0.5, deletion timing is the same at every point, which
                // keeps the timings the tests wait on predictable.
                Set(manager, "deleteTimingCurve", new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 0.5f)));
                Resources.Register("Prefabs/UI/FinaleDeletionCanvas", canvas);
            });

            GameObject made = null;
            // The closure hands the instance out of the build callback; the manager is read from
            // the copy, not from the registered prefab.
            EngineHost.Build(() => made = Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/UI/FinaleDeletionCanvas")));
            return made.GetComponent<FinaleDeletionWindowManager>();
        }

        private static float BarWidth(FinaleDeletionWindowManager manager)
        {
            FinaleDeletionWindow window = Get<FinaleDeletionWindow>(manager, "mainWindow");
            return Get<Image>(window, "barImage").rectTransform.rect.width;
        }

        [Fact]
        public void TheFinaleWindowCyclesFakeFileNamesAndFillsItsBarThroughPauses()
        {
            FinaleDeletionWindowManager manager = MakeDeletionCanvas();
            TextMeshProUGUI fileText = Get<FinaleDeletionWindow>(manager, "mainWindow").FileText;
            EngineHost.RunFrame();
            // After one frame nothing has been deleted yet, so the bar starts empty.
            Assert.Equal(0f, BarWidth(manager));

            HashSet<string> shown = new HashSet<string>();
            // Sampling 40 times at 0.1 s covers 4 s of cycling, so all four fake names have time
            // to appear, and nothing outside that set may appear.
            for (int i = 0; i < 40; i++)
            {
                shown.Add(fileText.text);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.Equal(new HashSet<string> { FAKE_PATH + "cards.dat", FAKE_PATH + "map.dat", FAKE_PATH + "dialogue.dat", FAKE_PATH + "save.dat" }, shown);

            // With timeScale zero the fill is still expected to advance, so the bar's progress
            // must not depend on scaled time.
            Time.timeScale = 0f;
            // The checks below read these as a 0.5 target reached over one second: at 0.5 s the
            // width is near 50, halfway to 100, and at 1.1 s it sits at exactly 100, which is half
            // of 200.
            manager.ProgressToCompletion(0.5f, 1f);
            EngineHost.RunSeconds(0.5f);
            Assert.InRange(BarWidth(manager), 45f, 55f);
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(100f, BarWidth(manager), 2);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheWindowOutlivesSceneLoadsAndASecondCopyRemovesItself()
        {
            FinaleDeletionWindowManager manager = MakeDeletionCanvas();
            SceneManager.LoadScene("Part1_Cabin");
            // Unity's overloaded null check proves the manager survived the scene load rather than
            // being destroyed with the scene.
            Assert.True(manager != null);

            GameObject second = null;
            EngineHost.Build(() => second = Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/UI/FinaleDeletionCanvas")));
            EngineHost.RunFrame();

            // Within one frame the later copy destroys itself, and the static instance still
            // points at the first manager.
            Assert.True(second == null);
            Assert.Same(manager, FinaleDeletionWindowManager.instance);
        }

        [Fact]
        public void DeletingASpecificFileShowsAStackOfTranslatedPopUpsThenClearsThem()
        {
            GameOptions.Options.firstPlaySetSystemLanguage = true;
            GameOptions.Options.language = Language.French;
            FinaleDeletionWindowManager manager = MakeDeletionCanvas();
            EngineHost.RunFrame();
            manager.ProgressToCompletion(1f, 1f);

            manager.ShowSpecificFileDeleted("saves", new List<string> { "a.dat", "b.dat", "c.dat" });
            // The second call is expected to be dropped while pop-ups are up, since only the main
            // window and three pop-ups are counted.
            manager.ShowSpecificFileDeleted("ignored", new List<string> { "x.dat" });
            float pausedWidth = BarWidth(manager);
            Assert.True(EngineHost.RunUntil(() => manager.GetComponentsInChildren<FinaleDeletionWindow>().Length == 4, 60));
            EngineHost.RunFrame();

            FinaleDeletionWindow[] windows = manager.GetComponentsInChildren<FinaleDeletionWindow>();
            // GetComponentsInChildren returns the main window first, so index 3 is the pop-up for
            // the third file, c.dat.
            FinaleDeletionWindow third = windows[3];
            // The header comes out in French because the language was set before the canvas was
            // made.
            Assert.Equal("SUPPRESSION DE c.dat", Get<TextMeshProUGUI>(third, "headerText").text);
            Assert.Equal(FAKE_PATH + "c.dat", third.FileText.text);
            Assert.Equal(new Vector2(160f, -55f), third.GetComponent<RectTransform>().anchoredPosition);
            Assert.Equal(FAKE_PATH + "saves", windows[0].FileText.text);
            // The bar width stays where it was when the pop-ups appeared, so filling pauses while
            // they are shown.
            Assert.Equal(pausedWidth, BarWidth(manager));

            // One second later the pop-ups are gone, the main file name has moved on from the
            // requested file, and the bar fills again.
            EngineHost.RunSeconds(1f);

            Assert.Single(manager.GetComponentsInChildren<FinaleDeletionWindow>());
            Assert.NotEqual(FAKE_PATH + "saves", windows[0].FileText.text);
            Assert.True(BarWidth(manager) > pausedWidth);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheDemoEndScreenShowsTheTitleThenReturnsToTheDemoStart()
        {
            GameObject title = new GameObject("Title");
            title.SetActive(false);
            Make<DemoEndScreenController>(setup: d =>
            {
                Set(d, "timeOutDuration", 10f);
                Set(d, "titleAnim", title);
            });

            // At 3.1 s the title has appeared, but the scene must not change before
            // timeOutDuration has run out, at 10 s; the next 7 s bring the total to 10.1 s.
            EngineHost.RunSeconds(3.1f);
            Assert.True(title.activeSelf);
            Assert.NotEqual("Demo_Start", SceneManager.GetActiveScene().name);
            EngineHost.RunSeconds(7f);

            Assert.Equal("Demo_Start", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheDemoResetsAfterThreeIdleMinutesInAnyScene()
        {
            ResetDemoShortcut shortcut = Make<ResetDemoShortcut>();
            // The W key press at 100 s restarts the idle clock, so after the press the reset needs
            // a full 180 s of idle time.
            EngineHost.RunSeconds(100f);
            Input.SetKey(KeyCode.W, true);
            EngineHost.RunFrame();
            Input.SetKey(KeyCode.W, false);
            SceneManager.LoadScene("Part1_Cabin");
            // 179 idle seconds are not enough to reset; 2 more make 181, past three minutes.
            // Loading a scene in between does not stop the count, so the shortcut outlives scene
            // loads.
            EngineHost.RunSeconds(179f);
            Assert.Equal("Part1_Cabin", SceneManager.GetActiveScene().name);

            EngineHost.RunSeconds(2f);

            Assert.Equal("Demo_Start", SceneManager.GetActiveScene().name);
            // The shortcut destroys itself as part of the reset.
            Assert.True(shortcut == null);
        }

        [Fact]
        public void ControlShiftDResetsTheDemoAtOnce()
        {
            Make<ResetDemoShortcut>();
            Input.SetKey(KeyCode.LeftControl, true);
            Input.SetKey(KeyCode.LeftShift, true);
            Input.TapKey(KeyCode.D);

            // Two frames are enough for the key chord to load Demo_Start, with no idle wait.
            EngineHost.RunFrames(2);

            Assert.Equal("Demo_Start", SceneManager.GetActiveScene().name);
        }
    }
}
