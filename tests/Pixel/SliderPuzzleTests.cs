/*
 * Tests the three-wheel puzzles. MakeWheels builds any SlidersUI with three indexed wheels, each
 * with left and right arrow interactables, and hides its main panel. Turn clicks an arrow, checks
 * that the slide animation started, and then invokes the private midpoint method by reflection.
 * The safe test dials the combination and checks the one-time reward; the pedestal tests preload
 * slider positions into the save data and check whether the camera moves to a room at x 20; the
 * last test covers what a beaten wizard sets off.
 */
using System.Collections.Generic;
using System.Reflection;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The wheel puzzles: the nature temple's safe and the wizard temple's pedestals.
    /// </summary>
    public class SliderPuzzleTests : EngineTest
    {
        /// <summary>
        /// A window with three wheels, each with its arrows and ten icons.
        /// </summary>
        private static T MakeWheels<T>(string name) where T : SlidersUI
        {
            T ui = new GameObject(name).AddComponent<T>();
            PixelWorldScene.MakeExitButton(ui);
            List<SliderButtonsUI> sliders = new List<SliderButtonsUI>();
            for (int i = 0; i < 3; i++)
            {
                // Depth 1 limits each wheel's wiring to a single level of children.
                SliderButtonsUI slider = Child<SliderButtonsUI>(ui, "Wheel" + i, 1);
                Set(slider, "sliderIndex", i);
                foreach (string arrow in new[] { "leftButton", "rightButton" })
                {
                    GenericMainInputInteractable button = Child<GenericMainInputInteractable>(slider, arrow, 1);
                    // Each arrow also gets an AnimatingSprite on its own object.
                    button.gameObject.AddComponent<AnimatingSprite>();
                    Set(slider, arrow, button);
                }
                Wire(slider);
                sliders.Add(slider);
            }
            Set(ui, "sliders", sliders);
            Wire(ui);
            // The hidden main panel means the UI starts closed.
            Get<GameObject>(ui, "mainPanel").SetActive(false);
            return ui;
        }

        /// <summary>
        /// Clicks a wheel's arrow, then sends the slide clip's midpoint event as the animation
        /// would.
        /// </summary>
        private static void Turn(SlidersUI ui, int wheel, bool left, int times)
        {
            SliderButtonsUI slider = Get<List<SliderButtonsUI>>(ui, "sliders")[wheel];
            for (int i = 0; i < times; i++)
            {
                PixelWorldScene.Click(Get<MainInputInteractable>(slider, left ? "leftButton" : "rightButton"));
                Assert.Equal(left ? "slide_left" : "slide_right", Get<Animator>(slider, "slideAnim").CurrentStateName);
                // The midpoint method is non-public, so it is looked up by name with instance and
                // non-public flags. Calling it after each click completes the turn without playing
                // a clip.
                typeof(SliderButtonsUI).GetMethod("OnSlideMidpointKeyframe", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(slider, null);
            }
        }

        [Fact]
        public void SafeOpensOnTwoSevenThreeForTheMeatAndIsEmptyAfter()
        {
            SafeVolume safe = null;
            SafeUI ui = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                ui = MakeWheels<SafeUI>("SafeUI");
                safe = PixelWorldScene.MakeVolume<SafeVolume>("Safe", x => Set(x, "safeUI", ui));
            });
            EngineHost.RunFrame();

            scene.Use(safe);
            Assert.True(ui.Active);
            // Right turns add one and left turns subtract one, wrapping over ten icons: right
            // twice gives 2, left three times from 0 wraps to 7, and right three times gives 3.
            Turn(ui, 0, false, 2);
            Turn(ui, 1, true, 3);
            // With two wheels set, the safe is not yet open.
            Assert.True(ui.Active);
            Turn(ui, 2, false, 3);
            // The wheel positions are stored in the nature temple's safe save state.
            Assert.Equal(new[] { 2, 7, 3 }, SaveData.Data.natureTemple.safeState.sliderPositions);
            scene.RunUntil(() => StoryEventsData.EventCompleted(StoryEvent.GBCDogFoodFound) && scene.Player.enabled);
            Assert.Equal(new List<string> { "You take a stinking pile of meat from the safe." }, scene.Messages);

            EngineHost.RunFrame();
            scene.Use(safe);
            // The second use shows only the empty message, and the wheel UI does not open again.
            scene.RunUntil(() => scene.Player.enabled && scene.Messages.Count == 2);
            Assert.Equal("There is a faint odor where the meat once was.", scene.Messages[1]);
            Assert.False(ui.Active);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SolvingAPedestalTransportsToItsRoom()
        {
            // Pedestal 1 starts one step from its solution of 3, 1, 6; one right turn on wheel 2
            // takes 5 to 6.
            SaveData.Data.wizardTemple.pedestals[1].sliderPositions = new[] { 3, 1, 5 };
            PedestalUI ui = null;
            int arrived = 0;
            PedestalVolume pedestal = null;
            PixelWorldScene scene = LoadPedestal(false, x => ui = x);
            pedestal = Object.FindObjectOfType<PedestalVolume>();
            // The counter records each transport through the pedestal's post-transport event.
            Get<UnityEngine.EventSystems.EventTrigger.TriggerEvent>(pedestal, "postTransportEvent").AddListener(x => arrived++);

            scene.Use(pedestal);
            Turn(ui, 2, false, 1);
            EngineHost.RunSeconds(2.5f);

            Assert.False(ui.Active);
            Assert.Equal(1, arrived);
            // The camera ends at the room's x of 20 set in LoadPedestal.
            Assert.Equal(20f, scene.CameraController.transform.position.x);
            Assert.Equal("sanctum_door_hum_alt", AudioController.Instance.BaseLoopSource.clip.name);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void SolvedPedestalTakesThePlayerOnlyWhileItsWizardIsUnbeaten(bool wizardBeaten, bool transported)
        {
            // The saved positions already equal the solution, so the pedestal counts as solved on
            // load.
            SaveData.Data.wizardTemple.pedestals[1].sliderPositions = new[] { 3, 1, 6 };
            PixelWorldScene scene = LoadPedestal(wizardBeaten, x => { });
            PedestalVolume pedestal = Object.FindObjectOfType<PedestalVolume>();
            // The gem shows its solved sprite exactly when the wizard is beaten.
            Assert.Equal(wizardBeaten, Get<SpriteRenderer>(pedestal, "gemRenderer").sprite == Get<Sprite>(pedestal, "solvedSprite"));

            scene.Use(pedestal);
            EngineHost.RunSeconds(1.5f);

            // A transport moves the camera to x 20; without one it stays at 0.
            Assert.Equal(transported ? 20f : 0f, scene.CameraController.transform.position.x);
            Assert.False(Object.FindObjectOfType<PedestalUI>().Active);
            AssertNoEngineErrors();
        }

        private PixelWorldScene LoadPedestal(bool wizardBeaten, System.Action<PedestalUI> got)
        {
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Temple_Wizard", s =>
            {
                // This selects the Wizard entry of the camera's position save data.
                s.CameraController.positionSaveData = CameraController.PositionSaveData.Wizard;
                PedestalUI ui = MakeWheels<PedestalUI>("PedestalUI");
                got(ui);
                ObjectSaveState wizard = new GameObject("Wizard").AddComponent<ObjectSaveState>();
                // The wizard's save state starts with the given beaten flag.
                Set(wizard, "initialValue", wizardBeaten);
                Transform room = new GameObject("Plane").transform;
                // The room sits at x 20, so a transport shows up in the camera's x position.
                room.position = new Vector3(20f, 0f);
                PixelWorldScene.MakeVolume<PedestalVolume>("Pedestal", x =>
                {
                    x.gameObject.AddComponent<Animator>();
                    Set(x, "pedestalUI", ui);
                    Set(x, "pedestalIndex", 1);
                    Set(x, "solution", new[] { 3, 1, 6 });
                    Set(x, "npcState", wizard);
                    Set(x, "transportRoom", room);
                });
            });
            // One frame lets the new objects start before the test uses them.
            EngineHost.RunFrame();
            return scene;
        }

        [Fact]
        public void BeatenWizardSendsThePlayerBackAndOpensTheStairs()
        {
            // Pedestal 0's saved positions equal the solution of 0, 0, 0 given below.
            SaveData.Data.wizardTemple.pedestals[0].sliderPositions = new[] { 0, 0, 0 };
            WizardNPC wizard = null;
            Door stairs = null;
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Temple_Wizard", s =>
            {
                s.CameraController.positionSaveData = CameraController.PositionSaveData.Wizard;
                PedestalUI ui = MakeWheels<PedestalUI>("PedestalUI");
                CardBattleNPC npc = PixelWorldScene.MakeVolume<CardBattleNPC>("GreenWizard", x =>
                {
                    ObjectSaveState state = x.gameObject.AddComponent<ObjectSaveState>();
                    // No battle is played in this test: the NPC's state starts true, and the run
                    // below waits only for the stairs to open.
                    Set(state, "initialValue", true);
                    Set(state, "initialIntValue", 1);
                });
                PedestalVolume pedestal = PixelWorldScene.MakeVolume<PedestalVolume>("Pedestal", x =>
                {
                    x.gameObject.AddComponent<Animator>();
                    Set(x, "pedestalUI", ui);
                    Set(x, "solution", new[] { 0, 0, 0 });
                    Set(x, "npcState", npc.GetComponent<ObjectSaveState>());
                });
                Transform hall = new GameObject("Hall").transform;
                // The hall at x -10 is where the camera is expected to end.
                hall.position = new Vector3(-10f, 0f);
                RoomTransitionVolume back = PixelWorldScene.MakeVolume<RoomTransitionVolume>("Back", x => Set(x, "destinationRoom", hall), false);
                stairs = Wire(new GameObject("Stairs").AddComponent<Door>());
                ObjectSaveState stairsState = stairs.gameObject.AddComponent<ObjectSaveState>();
                // Id 2 is the save id the final assertion looks up in the saved object states.
                Set(stairsState, "saveId", 2);
                wizard = new GameObject("WizardNPC").AddComponent<WizardNPC>();
                Set(wizard, "npcVolume", npc);
                Set(wizard, "pedestal", pedestal);
                Set(wizard, "roomTransition", back);
                Set(wizard, "stairsDoor", stairs);
                Wire(wizard);
                // The wizard's OnDefeated is added as a listener to the NPC's defeat event, the
                // link a scene reference would otherwise make.
                Get<UnityEngine.Events.UnityEvent>(npc, "onDefeated").AddListener(wizard.OnDefeated);
            });

            scene.RunUntil(() => stairs.Open && scene.Player.enabled);

            Assert.Equal(-10f, scene.CameraController.transform.position.x);
            // The pedestal's collider is disabled, so it can no longer be used.
            Assert.False(Object.FindObjectOfType<PedestalVolume>().GetComponent<Collider2D>().enabled);
            SaveManager.LoadFromFile();
            // The stairs' open state was saved under id 2 and survives the reload.
            Assert.True(SaveData.Data.objectStates.Exists(x => x.id == 2 && x.boolVal));
            AssertNoEngineErrors();
        }
    }
}
