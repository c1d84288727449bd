/*
 * Plays the part-three finale from the map through to the next scene. RegisterFinalePrefabs
 * registers the red disk, file browser, deletion canvas and bubble prefabs before the scene loads.
 * BuildFinaleParts runs as LoadPart3Scene's callback and hangs the scrybes, the underwater scene,
 * the first-person rig, the table effects and the terminal text onto objects the scene already
 * holds. The test marks four bosses defeated and gives the south area a finale sequencer. It then
 * walks into that area and pumps frames, pressing Return and driving the choke keyframe, until
 * finale_grimora is the active scene.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Holo
{
    public class FinaleTests : HoloTest
    {
        /// <summary>
        /// What the finale reaches beyond the map: the scrybes behind the table, the first-person
        /// rig it drops the player with, the table, the terminal text, and the prefabs it spawns.
        /// </summary>
        private void BuildFinaleParts()
        {
            GameObject scrybesObj = new GameObject("Scrybes");
            FactoryScrybes scrybes = scrybesObj.AddComponent<FactoryScrybes>();
            scrybes.leshy = Child(scrybesObj, "Leshy").AddComponent<LeshyAnimationController>();
            Set(scrybes.leshy, "headAnim", scrybes.leshy.gameObject.AddComponent<Animator>());
            Set(scrybes.leshy, "eyesAnim", Child(scrybes.leshy.gameObject, "Eyes").AddComponent<Animator>());
            scrybes.grimora = Child(scrybesObj, "Grimora").AddComponent<GrimoraAnimationController>();
            Set(scrybes.grimora, "headAnim", scrybes.grimora.gameObject.AddComponent<Animator>());
            scrybes.magnificus = Child(scrybesObj, "Magnificus").AddComponent<MagnificusAnimationController>();
            Set(scrybes.magnificus, "headAnim", scrybes.magnificus.gameObject.AddComponent<Animator>());
            scrybes.magnificusArm = Child(scrybesObj, "MagnificusArm").AddComponent<Animator>();
            scrybes.newGameCard = Child(scrybesObj, "NewGameCard");
            // The scrybes and, below, the underwater scene start inactive.
            scrybesObj.SetActive(false);
            // Relies on the loaded scene already holding a FactoryManager; the UIManager lookup
            // below relies on the same.
            FactoryManager factory = Object.FindObjectOfType<FactoryManager>();
            Set(factory, "scrybes", scrybes);
            GameObject underwater = new GameObject("Underwater");
            underwater.SetActive(false);
            Set(factory, "underwaterScene", underwater);

            GameObject playerObj = new GameObject("FirstPersonController");
            // The first-person controller is added switched off.
            playerObj.AddComponent<FirstPersonController>().enabled = false;
            playerObj.AddComponent<FirstPersonItemHolder>();
            Set(playerObj.AddComponent<FirstPersonAnimationController>(), "pixelCamera", Child(playerObj, "PixelCamera").AddComponent<Camera>());

            TableVisualEffectsManager table = new GameObject("TableVisualEffectsManager").AddComponent<TableVisualEffectsManager>();
            Set(table, "table", Child(table.gameObject, "Table").transform);
            Set(table, "dustParticles", Child(table.gameObject, "Dust").AddComponent<ParticleSystem>());
            Set(table, "fogPlane", Child(table.gameObject, "Fog"));

            UIManager ui = Object.FindObjectOfType<UIManager>();
            // A glitch effect and its overlay go under the UI's effects object.
            Set(Child(ui.Effects.gameObject, "Glitch").AddComponent<ScreenGlitchEffect>(), "glitchOverlay", Child(ui.Effects.gameObject, "GlitchOverlay"));
            GameObject terminal = Child(ui.gameObject, "CommandLine");
            CommandLineTextDisplayer commandLine = terminal.AddComponent<CommandLineTextDisplayer>();
            GameObject lineObj = Child(terminal, "Line");
            lineObj.AddComponent<Text>();
            PixelText line = lineObj.AddComponent<PixelText>();
            Set(line, "mainText", lineObj.GetComponent<Text>());
            Set(commandLine, "pixelTexts", new List<PixelText> { line });
            // The terminal gets the new-game command line segment to play when it starts, and is
            // itself left inactive.
            Set(commandLine, "playSegmentOnStart", Resources.Load<CommandLineTextSegment>("Data/CommandLineText/CommandLine_NewGame"));
            terminal.SetActive(false);
        }

        private static void RegisterFinalePrefabs()
        {
            // The prefab objects are made inside EngineHost.Build and registered under the
            // resource paths they are loaded from.
            EngineHost.Build(() =>
            {
                GameObject disk = new GameObject("RedDiskModel");
                Child(disk, "Disk").AddComponent<Animator>();
                Resources.Register("Prefabs/SpecialNodeSequences/RedDiskModel", disk);

                GameObject browser = new GameObject("FileBrowserUI_Part3Finale");
                FileBrowserDeletionAnimation deletion = browser.AddComponent<FileBrowserDeletionAnimation>();
                Set(deletion, "browserAnim", browser.AddComponent<Animator>());
                // Each name is both the child object and the field it fills on the deletion
                // animation.
                foreach (string part in new[] { "folder1", "folder2", "folder3", "selectedFolderHighlight", "deletionPanel", "yesButtonHighlight" })
                {
                    Set(deletion, part, Child(browser, part));
                }
                Resources.Register("Prefabs/UI/FileBrowserUI_Part3Finale", browser);

                GameObject popUp = new GameObject("DeletionWindow");
                BuildWindow(popUp);
                // The pop-up window becomes the prefab the manager spawns copies of, while the
                // main window is built directly under the canvas.
                EngineHost.MakePrefab(popUp);
                GameObject canvas = new GameObject("FinaleDeletionCanvas");
                FinaleDeletionWindowManager manager = canvas.AddComponent<FinaleDeletionWindowManager>();
                Set(manager, "mainWindow", BuildWindow(Child(canvas, "MainWindow")));
                Set(manager, "windowPrefab", popUp);
                // A flat curve at 0.5 from start to end gives every deletion step the same timing
                // value.
                Set(manager, "deleteTimingCurve", new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 0.5f)));
                Resources.Register("Prefabs/UI/FinaleDeletionCanvas", canvas);

                GameObject bubbles = new GameObject("BubbleParticles");
                bubbles.AddComponent<ParticleSystem>();
                Resources.Register("Prefabs/FirstPersonAnimations/BubbleParticles", bubbles);
            });
        }

        private static FinaleDeletionWindow BuildWindow(GameObject obj)
        {
            obj.AddComponent<RectTransform>();
            FinaleDeletionWindow window = obj.AddComponent<FinaleDeletionWindow>();
            Set(window, "fileText", Child(obj, "File").AddComponent<TextMeshProUGUI>());
            Set(window, "headerText", Child(obj, "Header").AddComponent<TextMeshProUGUI>());
            Set(window, "headerTextShadow", Child(obj, "HeaderShadow").AddComponent<TextMeshProUGUI>());
            Set(window, "barImage", Child(obj, "Bar").AddComponent<Image>());
            Set(window, "shineImage", Child(obj, "Shine").AddComponent<Image>());
            return window;
        }

        [Fact]
        public void AfterTheFourthBossTheRobotIsUnpluggedTheFilesAreDeletedAndThePlayerFallsIntoTheNextScene()
        {
            // All four boss defeats are recorded before anything loads.
            foreach (StoryEvent boss in new[] { StoryEvent.PhotographerDefeated, StoryEvent.ArchivistDefeated, StoryEvent.TelegrapherDefeated, StoryEvent.CanvasDefeated })
            {
                StoryEventsData.SetEventCompleted(boss, false, false);
            }
            RegisterArea("StartingArea_2_1", true, false, false, false, setup: (area, holo) =>
                Set(holo, "specialSequencer", area.AddComponent<Part3FinaleAreaSequencer>()));
            RegisterFinalePrefabs();
            LoadPart3Scene(BuildFinaleParts);
            Animator head = Get<Animator>(P03, "headAnim");

            Click(DirectionNode(LookDirection.South));
            bool deletionShown = false;
            bool done = EngineHost.RunUntil(() =>
            {
                // Every thirtieth frame a Return tap pushes along anything that waits for input.
                if (Time.frameCount % 30 == 0)
                {
                    Input.TapKey(KeyCode.Return);
                }
                // Once the neck_snap trigger is set, the choke keyframe handler is called each
                // frame until the face has switched to Choking.
                if (head.IsTriggerSet("neck_snap") && P03.CurrentFace != P03AnimationController.Face.Choking)
                {
                    P03.OnChokeKeyframe();
                }
                // Latched, because the deletion window manager need not still exist when the loop
                // ends.
                deletionShown |= FinaleDeletionWindowManager.instance != null;
                // The loop stops when finale_grimora is the active scene, or at the limit, which
                // the assertion on done catches.
                return SceneManager.GetActiveScene().name == "finale_grimora";
            }, 60 * 200);

            Assert.True(done);
            Assert.True(deletionShown);
            // Part3Completed must be recorded as done by the end of the finale.
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.Part3Completed));
            AssertNoEngineErrors();
        }
    }
}
