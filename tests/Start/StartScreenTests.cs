/*
 * Tests for the start scene, each loading it through StartScene and then driving it with key taps,
 * card plays and clicks. EngineHost steps frames or seconds until a scene name or animator state
 * is reached. Story events and the save file are set before the scene loads. Revisit sets
 * StartScreenController.startedGame first, so the menu comes up without the title or intro. Card
 * picks menu cards by their action. Every test ends by checking that the engine logged no errors.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The start: the start scene as the example builds it, driven by key presses and clicks.
    /// </summary>
    public class StartScreenTests : EngineTest
    {
        /// <summary>
        /// The start screen as it shows when the player comes back to it: no intro, the menu already there.
        /// </summary>
        internal static StartScene Revisit()
        {
            // The flag is set before Load. The two frames that follow give the freshly loaded
            // scene time to run its start-up before the caller inspects it.
            StartScreenController.startedGame = true;
            StartScene scene = StartScene.Load();
            EngineHost.RunFrames(2);
            return scene;
        }

        /// <summary>
        /// Returns the first card in scene.Cards whose MenuAction matches, or null when none does,
        /// because that is what Find gives with no match.
        /// </summary>
        internal static MenuCard Card(StartScene scene, MenuAction action)
        {
            return scene.Cards.Find(c => c.MenuAction == action);
        }

        [Fact]
        public void TitleShowsAKeyBringsTheMenuAndNewGameLoadsItsSceneThroughTheLoadingScreen()
        {
            // Unlocking this event is what makes the New Game card enabled later in this test.
            // ALockedCardGlitchesAndCannotBeSlotted skips this step and gets a locked card
            // instead.
            StoryEventsData.SetEventCompleted(StoryEvent.StartScreenNewGameUnlocked);
            StartScene scene = StartScene.Load();
            // RunUntil reports whether the condition came true within the limit. The title must
            // still be hidden while the start button is waiting.
            Assert.True(EngineHost.RunUntil(() => scene.StartButton.gameObject.activeInHierarchy, 120));
            Assert.False(scene.Title.gameObject.activeSelf);

            scene.PressStartButton();
            // The long limit of 60 * 40 (2400) leaves room for everything that plays between
            // pressing start and the press-start prompt appearing.
            Assert.True(EngineHost.RunUntil(() => scene.PressStart.gameObject.activeSelf, 60 * 40));
            Assert.True(scene.Title.gameObject.activeSelf);
            Assert.False(scene.Menu.gameObject.activeSelf);

            // Return dismisses the title. The 2.5 seconds let its animator settle in the "hide"
            // state while the menu takes its place.
            Input.TapKey(KeyCode.Return);
            EngineHost.RunSeconds(2.5f);
            Assert.Equal("hide", scene.Title.CurrentStateName);
            Assert.True(scene.Menu.gameObject.activeSelf);
            Assert.True(Card(scene, MenuAction.NewGame).Enabled);

            scene.PlayCard(Card(scene, MenuAction.NewGame));
            // The menu title sprite is checked right after the play, with no frames run, so the
            // title switches at the moment the card is played.
            Assert.Equal("New Game", scene.MenuTitle.sprite.name);
            // New Game goes first to the CommandLine scene. The test waits there until the
            // terminal's first PixelText is non-empty, then waits for GBC_Intro. PreviousSceneName
            // confirms that the route passed through the terminal.
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "CommandLine", 300));
            CommandLineTextDisplayer terminal = Object.FindObjectOfType<CommandLineTextDisplayer>();
            Assert.True(EngineHost.RunUntil(() => terminal.GetComponentsInChildren<GBC.PixelText>()[0].Text != "", 60));
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "GBC_Intro", 600));
            Assert.Equal("CommandLine", SceneLoader.PreviousSceneName);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ContinueLoadsTheSavedSceneThroughTheLoadingScene()
        {
            // The saved scene is written to disk before the screen is rebuilt, so Continue has
            // Part3_Cabin to go to.
            SaveManager.SaveFile.currentScene = "Part3_Cabin";
            SaveManager.SaveToFile(false);
            StartScene scene = Revisit();

            scene.PlayCard(Card(scene, MenuAction.Continue));

            // On the way, the Loading scene is active while the start scene's fade animator is in
            // "fade_out".
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "Loading", 300));
            Assert.Equal("fade_out", scene.Fade.CurrentStateName);
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "Part3_Cabin", 300));
            AssertNoEngineErrors();
        }

        [Fact]
        public void OptionsOpensThePanelAndCancelPutsTheCardBack()
        {
            StartScene scene = Revisit();
            MenuCard options = Card(scene, MenuAction.Options);

            scene.PlayCard(options);
            EngineHost.RunSeconds(1f);
            Assert.True(scene.OptionsObject.activeSelf);
            Assert.True(scene.TabGroups[0].activeSelf);
            Assert.False(scene.TabGroups[1].activeSelf);

            // Backspace cancels the options panel. After one second the slot is empty, and the
            // card's parent is the menu's CardRow again.
            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunSeconds(1f);
            Assert.False(scene.OptionsObject.activeSelf);
            Assert.False(scene.Menu.CardInSlot);
            Assert.Equal(scene.Menu.transform.Find("CardRow"), options.transform.parent);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CreditsRollInTheirSceneAndEscapeReturnsToTheStartScreen()
        {
            StartScene scene = Revisit();

            scene.PlayCard(Card(scene, MenuAction.Credits));
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "MenuCredits", 120));
            CreditsDisplayer credits = Object.FindObjectOfType<CreditsDisplayer>();
            // The credits object's y is sampled and compared one second later. A larger y means
            // the credits are scrolling upward.
            float top = credits.transform.position.y;
            EngineHost.RunSeconds(1f);
            Assert.True(credits.transform.position.y > top);

            Input.TapKey(KeyCode.Escape);
            // The assertions after the return use StartScene.Current rather than scene, because
            // the start scene has been loaded anew. The three frames let it set up the rig and the
            // menu.
            Assert.True(EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == SceneLoader.StartSceneName, 120));
            EngineHost.RunFrames(3);
            Assert.Equal("refocus_quick", StartScene.Current.RigAnim.CurrentStateName);
            Assert.True(StartScene.Current.Menu.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ALockedCardGlitchesAndCannotBeSlotted()
        {
            // No unlock event is set here, so the New Game card is locked.
            StartScene scene = Revisit();
            MenuCard newGame = Card(scene, MenuAction.NewGame);
            Assert.True(newGame.Locked);

            scene.PlayCard(newGame);
            Assert.True(scene.GlitchOverlay.activeSelf);
            Assert.Equal("New Game (locked)", scene.MenuTitle.sprite.name);
            // Clicking the slot after a locked card is played leaves the slot empty and the start
            // scene active.
            StartScene.Click(scene.Slot);
            EngineHost.RunSeconds(2f);

            Assert.False(scene.Menu.CardInSlot);
            Assert.Equal(SceneLoader.StartSceneName, SceneLoader.ActiveSceneName);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Choice1 (erase) should lead to GBC_Intro, while Choice2 should keep the start scene
        /// active with the card out of the slot and the text box hidden.
        /// </summary>
        [Theory]
        [InlineData(true, "GBC_Intro")]
        [InlineData(false, "Start")]
        public void NewGameOverAUsedSaveAsksFirst(bool erase, string sceneAfter)
        {
            StoryEventsData.SetEventCompleted(StoryEvent.StartScreenNewGameUnlocked);
            // Marking New Game as used is what makes the erase question appear before anything
            // loads.
            StoryEventsData.SetEventCompleted(StoryEvent.StartScreenNewGameUsed);
            StartScene scene = Revisit();

            scene.PlayCard(Card(scene, MenuAction.NewGame));
            Assert.True(EngineHost.RunUntil(() => scene.Choice1.gameObject.activeInHierarchy, 600));
            Assert.Equal("Erase save data and start New Game?", StartScene.Shown(scene.TextBoxText.Text));
            StartScene.Click(erase ? scene.Choice1 : scene.Choice2);

            // The result is not asserted. In the keep case the wait runs out its 600-frame limit,
            // and the scene name is then checked against sceneAfter.
            EngineHost.RunUntil(() => SceneLoader.ActiveSceneName == "GBC_Intro", 600);
            Assert.Equal(sceneAfter, SceneLoader.ActiveSceneName);
            if (!erase)
            {
                Assert.False(scene.Menu.CardInSlot);
                Assert.False(scene.TextBoxText.isActiveAndEnabled);
            }
            AssertNoEngineErrors();
        }

        [Fact]
        public void AfterTheTutorialTheTitleShowsWithoutTheIntro()
        {
            // The tutorial event is set without startedGame. After two seconds the intro object is
            // hidden, the press-start prompt shows, and the menu is still hidden.
            StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
            StartScene scene = StartScene.Load();
            EngineHost.RunSeconds(2f);

            Assert.False(scene.FirstPlay.gameObject.activeSelf);
            Assert.True(scene.PressStart.gameObject.activeSelf);
            Assert.False(scene.Menu.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void QuitCardQuitsTheGame()
        {
            StartScene scene = Revisit();

            scene.PlayCard(Card(scene, MenuAction.Quit));
            EngineHost.RunSeconds(1f);

            // The quit shows up as EngineHost.QuitRequested.
            Assert.True(EngineHost.QuitRequested);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheThemeOfTheLastCompletedStoryEventDressesTheScreen()
        {
            // Only Part2Completed is completed, so of the three themes only the second one's
            // trigger is met. Its sprite and gray fill are the ones expected on screen.
            StoryEventsData.SetEventCompleted(StoryEvent.Part2Completed);
            StartScene scene = StartScene.Load();
            StartScreenThemeSetter setter = Object.FindObjectOfType<StartScreenThemeSetter>();
            Sprite slot = new Sprite { name = "slot_part2" };
            // The themes field is replaced after Load but before the first frame runs, so the
            // setter applies this list.
            Set(setter, "themes", new System.Collections.Generic.List<StartScreenThemeSetter.Theme>
            {
                new StartScreenThemeSetter.Theme { slotSpriteDefault = new Sprite { name = "slot" } },
                new StartScreenThemeSetter.Theme { triggeringEvent = StoryEvent.Part2Completed, slotSpriteDefault = slot, fillColor = Color.gray },
                new StartScreenThemeSetter.Theme { triggeringEvent = StoryEvent.Part3Completed, slotSpriteDefault = new Sprite { name = "slot_part3" } },
            });

            EngineHost.RunFrame();

            Assert.Same(slot, scene.Slot.GetComponent<SpriteRenderer>().sprite);
            Assert.Equal(Color.gray, Get<SpriteRenderer>(setter, "fill1").color);
            AssertNoEngineErrors();
        }
    }
}
