/*
 * Plays the sanctum after a lost run and after a won run, through to the vision scene loading. The
 * constructor starts a post-tutorial run and saves three empty past runs, so the run being ended
 * is stored as the fourth, at index 3. Both tests type through the death card sequencer's
 * KeyboardInputHandler and finish with Enter.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class SanctumTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public SanctumTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
            for (int i = 0; i < 3; i++)
            {
                SaveManager.SaveFile.pastRuns.Add(new RunState());
            }
        }

        /// <summary>
        /// Thrown cards are the selectable cards under the death card sequencer, minus the two held
        /// cards and any that are disabled. What is left are the cards the player can pick.
        /// </summary>
        private static List<SelectableCard> ThrownCards(SanctumScene scene)
        {
            List<SelectableCard> cards = new List<SelectableCard>(scene.DeathCards.GetComponentsInChildren<SelectableCard>());
            cards.RemoveAll(c => c == scene.DeathCard || c == scene.VictoryCard || !c.Enabled);
            return cards;
        }

        [Fact]
        public void AfterALostRunADeathCardIsMadeFromThreeDeckCardsNamedAndSaved()
        {
            // Six deck cards are set as the cards the sanctum throws from.
            BattleScene.SetDeck("Stoat", "Wolf", "Snapper", "WolfCub", "Hawk", "Adder");
            int saved = SaveManager.SaveFile.deathCardMods.Count;
            SanctumScene scene = SanctumScene.Build();

            CardInfo cost = null, stats = null, sigils = null;
            // Pick 0 gives the cost, pick 1 the stats and pick 2 the sigils. Each pick takes the
            // first thrown card, and the wait also stops early on an engine error so it can be
            // printed.
            for (int pick = 0; pick < 3; pick++)
            {
                TableScene.RunClickingThrough(() => ThrownCards(scene).Count > 0 || EngineHost.Errors.Count > 0);
                foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());
                SelectableCard card = ThrownCards(scene)[0];
                if (pick == 0) cost = card.Info; else if (pick == 1) stats = card.Info; else sigils = card.Info;
                // The pointer is aimed at the card's collider, one frame runs, then a mouse tap
                // clicks it. The pointer is cleared afterwards so later frames do not click the
                // old card again.
                Physics.PointerHit = card.GetComponent<Collider>();
                EngineHost.RunFrame();
                Input.TapKey(KeyCode.Mouse0);
                EngineHost.RunFrames(4);
                Physics.PointerHit = null;
            }
            // The name is typed once the card asks for it (typing earlier is cleared when it does).
            KeyboardInputHandler keyboard = Get<KeyboardInputHandler>(scene.DeathCards, "keyboardInput");
            // The loop runs at most 100 rounds until the run's death card name is "Ada". Typing
            // only when the input is empty avoids typing "Ada" twice.
            for (int i = 0; i < 100 && RunState.Run.deathcardName != "Ada"; i++)
            {
                TableScene.RunClickingThrough(() => false, 20);
                if (keyboard.KeyboardInput == "")
                {
                    Input.TypeText("Ada");
                }
                EngineHost.RunFrames(5);
            }
            // Enter confirms the name.
            Input.TypeText("\n");
            TableScene.RunClickingThrough(() => SaveManager.SaveFile.deathCardMods.Count > saved, 3000);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            // The new modification is appended at the old count.
            CardModificationInfo mod = SaveManager.SaveFile.deathCardMods[saved];
            Assert.Equal("Ada", mod.nameReplacement);
            // The cost card supplies the blood cost, the stats card the attack and health, and the
            // sigils card the abilities.
            Assert.Equal(cost.BloodCost, mod.bloodCostAdjustment);
            Assert.Equal(stats.Attack, mod.attackAdjustment);
            Assert.Equal(stats.Health, mod.healthAdjustment);
            Assert.Equal(sigils.Abilities, mod.abilities);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardCreation));

            // The photo ends the run; the fourth past run (even, film roll not found) sees the vision.
            bool loaded = TableScene.RunClickingThrough(() => SceneManager.GetActiveScene().name == "Part1_Vision", 3000);
            Assert.True(loaded);
            // The three saved runs plus this one make four.
            Assert.Equal(4, SaveManager.SaveFile.pastRuns.Count);
            AssertNoEngineErrors();
        }
    

        [Fact]
        public void AfterAWonRunThePlayerPicksUpTheCameraAndInscribesTheVictoryCard()
        {
            // Marking the run completed sends the sanctum down the won path.
            RunState.Run.completed = true;
            SanctumScene scene = SanctumScene.Build();
            MainInputInteractable shelfCamera = Get<MainInputInteractable>(scene.Sanctum, "shelfCamera");
            // Waits until the shelf camera is shown and no text is on screen, then lets 3.5 more
            // seconds pass before the click.
            TableScene.RunClickingThrough(() => shelfCamera.gameObject.activeInHierarchy && !scene.Table.Scene.Text.Displaying, 3000);
            EngineHost.RunSeconds(3.5f);
            scene.Table.Scene.Click(shelfCamera);

            KeyboardInputHandler keyboard = Get<KeyboardInputHandler>(scene.DeathCards, "keyboardInput");
            // Typing waits for the victory card, the prompt text and an empty input, so the typed
            // name is not cleared afterwards.
            TableScene.RunClickingThrough(() => scene.VictoryCard.gameObject.activeInHierarchy && scene.Table.Scene.Text.Displaying && keyboard.KeyboardInput == "", 3000);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());
            EngineHost.RunFrames(5);
            Input.TypeText("Ada");
            EngineHost.RunFrames(10);
            // StartsWith allows anything the card adds after the typed name.
            Assert.StartsWith("Ada", scene.VictoryCard.Info.Mods[0].nameReplacement);
            Input.TypeText("\n");

            // The photo starts a new run; the won run is kept with its name and the vision is seen.
            bool loaded = TableScene.RunClickingThrough(() => SceneManager.GetActiveScene().name == "Part1_Vision", 3000);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());
            Assert.True(loaded);
            // Index 3, because the constructor saved three runs first.
            RunState won = SaveManager.SaveFile.pastRuns[3];
            Assert.True(won.completed);
            Assert.Equal("Ada", won.deathcardName);
            AssertNoEngineErrors();
        }
    }
}
