/*
 * Drives a pause menu built in code through key taps, clicks and simulated frames, and checks
 * pausing, resuming and what each menu card does. Each test first calls BuildPause, which creates
 * the cameras, cursors, four menu cards, close button and last-saved texts, hands them to the
 * pause component, then runs one frame. The fields keep those parts so the tests can tap keys,
 * click cards and read state afterwards. Each test ends by asserting that the engine logged no
 * errors.
 */
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The pause menu of a pixel scene: its own menu of cards and cursor under a parent shown while paused, a close
    /// button and the last-saved text.
    /// </summary>
    public class PauseMenuTests : EngineTest
    {
        /// <summary>
        /// The component under test: GBCPauseMenu when BuildPause gets false, PauseMenu3D when it
        /// gets true.
        /// </summary>
        private PauseMenu pause;
        /// <summary>
        /// Parent of the whole menu; its activeSelf is what tests read to see whether the menu is
        /// shown.
        /// </summary>
        private GameObject menuParent;
        private MenuController menu;
        /// <summary>
        /// The scene's main cursor, kept apart from the pause menu's own cursor; hiding it is one
        /// of the cases that blocks pausing.
        /// </summary>
        private InteractionCursor mainCursor;
        private GenericMainInputInteractable closeButton;
        private PixelText lastSaved;

        /// <summary>
        /// Assigned only in the 3D build, where its culling mask shows whether the orthographic UI
        /// is hidden.
        /// </summary>
        private Camera orthographicCamera;

        /// <summary>
        /// The pause menu of a pixel scene, or of a 3D scene with its orthographic UI camera.
        /// </summary>
        private void BuildPause(bool threeD = false)
        {
            // All objects are created inside EngineHost.Build; the frame run after it lets them
            // start with every field already set.
            EngineHost.Build(() =>
            {
                GameObject cam = StartScene.Obj("Camera", null);
                // The MainCamera tag makes this camera Camera.main, whose position the 3D test
                // reads to detect the shake.
                cam.tag = "MainCamera";
                mainCursor = StartScene.BuildCursor(cam.AddComponent<Camera>());
                Set(cam.AddComponent<DiskCardGame.CameraEffects>(), "fadeAnim", cam.AddComponent<Animator>());
                StartScene.Obj("GamepadInput", null).AddComponent<GamepadInputHandler>();

                GameObject obj = StartScene.Obj("PauseMenu", null);
                // The flag picks the subclass; tests then use it only through the PauseMenu base
                // type.
                pause = threeD ? obj.AddComponent<PauseMenu3D>() : obj.AddComponent<GBCPauseMenu>();
                if (threeD)
                {
                    // Only the 3D menu gets a separate orthographic UI camera and a reference to
                    // the main cursor.
                    orthographicCamera = StartScene.Obj("UICamera", null).AddComponent<Camera>();
                    Set(pause, "orthographicUICamera", orthographicCamera);
                    Set(pause, "mainCursor", mainCursor);
                }
                menuParent = StartScene.Obj("Menu", obj.transform, false);
                // The pause menu has its own cursor, parented under menuParent so it is activated
                // and deactivated along with the menu.
                InteractionCursor2D pauseCursor = StartScene.BuildCursor(cam.GetComponent<Camera>());
                pauseCursor.transform.SetParent(menuParent.transform, false);
                // Tests pick cards by index in the menu's cards list, so this order matters: 0
                // Return, 1 Options, 2 Concede, 3 Library.
                menu = StartScene.BuildMenu(StartScene.Obj("Cards", menuParent.transform), pauseCursor, new (string, MenuAction, StoryEvent?)[]
                {
                    ("Return", MenuAction.ReturnToStartMenu, null),
                    ("Options", MenuAction.Options, null),
                    ("Concede", MenuAction.Concede, null),
                    ("Library", MenuAction.Library, null),
                }, StartScene.Obj("Options", menuParent.transform, false));
                // Screen shake is on only in the 3D build, which the 3D test checks by the main
                // camera leaving the origin.
                Set(menu, "screenshake", threeD);
                closeButton = StartScene.Obj("Close", menuParent.transform).AddComponent<GenericMainInputInteractable>();
                closeButton.gameObject.AddComponent<BoxCollider2D>();
                lastSaved = StartScene.Text("LastSaved", menuParent.transform);
                // Set fills the pause component's fields by name with the parts built above.
                Set(pause, "menuParent", menuParent);
                Set(pause, "menuController", menu);
                Set(pause, "closeMenuInteractable", closeButton);
                Set(pause, "pauseCursor", pauseCursor);
                Set(pause, "screenLines", StartScene.Obj("ScreenLines", menuParent.transform).AddComponent<SpriteRenderer>());
                Set(pause, "lastSavedText", lastSaved);
                Set(pause, "lastSavedTextShadow", StartScene.Text("LastSavedShadow", menuParent.transform));
            });
            // One frame lets the new components start before any test input arrives.
            EngineHost.RunFrame();
        }

        /// <summary>
        /// Escape pauses: time scale drops to 0 and frame-loop iteration stops. Backspace then
        /// starts unpausing; one frame later both Unpausing and Paused hold, and 0.1 s after that
        /// the menu is hidden and time scale is back to 1.
        /// </summary>
        [Fact]
        public void MenuKeyPausesTheGameWithTheLastSavedTimeAndCancelResumesIt()
        {
            BuildPause();
            // Saving just before pausing gives the last-saved text a known age, here one second.
            SaveManager.SaveToFile(false);
            Input.TapKey(KeyCode.Escape);
            EngineHost.RunFrame();

            Assert.True(pause.Paused);
            Assert.True(menuParent.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(FrameLoopManager.Instance.IterationDisabled);
            Assert.Equal("LAST SAVED 1 SECOND AGO", lastSaved.Text);
            EngineHost.RunSeconds(0.25f);
            // After a quarter second the pause cursor is expected at full scale on x.
            Assert.Equal(1f, Get<InteractionCursor>(pause, "pauseCursor").transform.localScale.x);

            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunFrame();
            Assert.True(pause.Unpausing);
            Assert.True(pause.Paused);
            EngineHost.RunSeconds(0.1f);
            Assert.False(pause.Paused);
            Assert.False(menuParent.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(FrameLoopManager.Instance.IterationDisabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Each row blocks pausing for one reason only: the static pausingDisabled flag in the
        /// first row, a hidden main cursor in the second. Two frames after Tab, nothing may be
        /// paused and time must run at scale 1.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void PausingIsBlockedWhileDisabledOrWhileTheCursorIsHidden(bool pausingDisabled, bool cursorHidden)
        {
            BuildPause();
            PauseMenu.pausingDisabled = pausingDisabled;
            mainCursor.SetHidden(cursorHidden);

            Input.TapKey(KeyCode.Tab);
            EngineHost.RunFrames(2);

            Assert.False(pause.Paused);
            Assert.Equal(1f, Time.timeScale);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The close button resumes the game like cancel does. Once the menu is open again and the
        /// Options card is in the slot, the close button must be hidden.
        /// </summary>
        [Fact]
        public void TheCloseButtonResumesAndHidesWhileACardIsSlotted()
        {
            BuildPause();
            Input.TapKey(KeyCode.Escape);
            EngineHost.RunFrame();
            StartScene.Click(closeButton);
            EngineHost.RunSeconds(0.1f);
            Assert.False(pause.Paused);

            Input.TapKey(KeyCode.Escape);
            EngineHost.RunFrame();
            // PlayMenuCardImmediate puts card 1, Options, into the slot directly, without the
            // click sequence.
            menu.PlayMenuCardImmediate(Get<System.Collections.Generic.List<MenuCard>>(menu, "cards")[1]);
            EngineHost.RunFrame();
            Assert.False(closeButton.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The Return card, index 0, is played by clicking it and then the menu slot after 1.5
        /// simulated seconds. RunUntil gets 300 as its limit for the start scene to become active,
        /// and afterwards time scale and frame iteration must be restored.
        /// </summary>
        [Fact]
        public void ReturnCardLeavesThePauseForTheStartScreen()
        {
            BuildPause();
            StartScene.RegisterScenes();
            Input.TapKey(KeyCode.Escape);
            EngineHost.RunFrame();
            MenuCard returnCard = Get<System.Collections.Generic.List<MenuCard>>(menu, "cards")[0];
            EngineHost.RunSeconds(1.5f);

            StartScene.Click(returnCard);
            StartScene.Click(Get<MenuSlot>(menu, "menuSlot"));
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == SceneLoader.StartSceneName, 300));

            Assert.Equal(1f, Time.timeScale);
            Assert.False(FrameLoopManager.Instance.IterationDisabled);
            Assert.True(StartScreenController.startedGame);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// In the 3D build, pausing sets the orthographic UI camera's culling mask to 0, so it
        /// draws nothing, and shakes the main camera off the origin. Escape then resumes, and the
        /// mask is set back to the OrthographicUI layer alone.
        /// </summary>
        [Fact]
        public void InA3DScenePausingHidesTheOrthographicUIAndShakesTheCamera()
        {
            BuildPause(true);
            Input.TapKey(KeyCode.Escape);
            EngineHost.RunFrames(2);
            Assert.True(pause.Paused);
            Assert.Equal(0, orthographicCamera.cullingMask);
            Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition);

            Input.TapKey(KeyCode.Escape);
            EngineHost.RunSeconds(0.1f);

            Assert.False(pause.Paused);
            Assert.Equal(LayerMask.GetMask("OrthographicUI"), orthographicCamera.cullingMask);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Concede is card 2. A disabled TurnManager is made first so there is a battle to
        /// surrender; one second after the card is played, the game is resumed and
        /// PlayerSurrendered is set.
        /// </summary>
        [Fact]
        public void ConcedeResumesTheGameAndSurrendersTheBattle()
        {
            BuildPause();
            TurnManager turns = Make<TurnManager>("Turns", t => t.enabled = false);
            Input.TapKey(KeyCode.Escape);
            EngineHost.RunFrames(2);

            StartScene.Click(Get<System.Collections.Generic.List<MenuCard>>(menu, "cards")[2]);
            StartScene.Click(Get<MenuSlot>(menu, "menuSlot"));
            EngineHost.RunSeconds(1f);

            Assert.False(pause.Paused);
            Assert.True(turns.PlayerSurrendered);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The two rows differ only in deck size, 20 Squirrels against 19. Library, card 3, opens
        /// the card library UI; Backspace closes it and resumes, and deck editing counts as learned
        /// only in the 20-card row.
        /// </summary>
        [Theory]
        [InlineData(20, true)]
        [InlineData(19, false)]
        public void LibraryOpensTheCollectionAndLeavingWithAValidDeckTeachesDeckEditing(int deckSize, bool learned)
        {
            BuildPause();
            // The deck is cleared first so that it holds exactly deckSize cards.
            GBC.SaveData.Data.deck.Cards.Clear();
            for (int i = 0; i < deckSize; i++)
            {
                GBC.SaveData.Data.deck.AddCard(CardLoader.GetCardByName("Squirrel"));
            }
            Input.TapKey(KeyCode.Escape);
            EngineHost.RunFrames(2);
            // The library object is fetched before it opens, so activeSelf can be checked both
            // after opening and after closing.
            GameObject library = Get<GameObject>(menu, "cardLibraryUI");

            StartScene.Click(Get<System.Collections.Generic.List<MenuCard>>(menu, "cards")[3]);
            StartScene.Click(Get<MenuSlot>(menu, "menuSlot"));
            EngineHost.RunSeconds(1f);
            Assert.True(library.activeSelf);

            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunSeconds(1f);
            Assert.False(library.activeSelf);
            Assert.False(pause.Paused);
            Assert.Equal(learned, ProgressionData.LearnedMechanic(MechanicsConcept.GBCModifyDeck));
            AssertNoEngineErrors();
        }
    }
}
