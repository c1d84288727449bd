/*
 * Drives the starting island scene through its two sequencers. One test builds the intro with two
 * starter-deck piles and checks that taking one deck completes the intro. The others build the
 * finale with four scrybe choices and check the pick and the ending. Each test wires its objects
 * inside the PixelWorldScene.Load setup callback, reaching fields by name with Set, Get and Wire.
 * It then advances the engine with EngineHost and asserts on SaveData, StoryEventsData and the
 * active scene. The finale tests share LoadFinaleIsland, which refills the finale and choices
 * fields, so those fields only hold this test's objects after it runs.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using Ibuprogames.VideoGlitchesAsset;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The starting island: the intro drop with the starter decks, and the finale once the four
    /// temples' bosses are beaten.
    /// </summary>
    public class StartingIslandTests : EngineTest
    {
        /// <summary>
        /// Scene loaded by every test here, and also the scene the finale test expects to stay
        /// saved as the overworld scene when the battle starts.
        /// </summary>
        private const string ISLAND = "GBC_Starting_Island";

        [Fact]
        public void IntroDropsThePlayerInAndOneTakenStarterDeckHidesThemAll()
        {
            // Declared outside the setup callback so the test body can reach the piles and the
            // intro that the callback builds.
            List<PickupCardPileVolume> piles = new List<PickupCardPileVolume>();
            StartingIslandIntroSequencer intro = null;
            PixelWorldScene scene = PixelWorldScene.Load(ISLAND, s =>
            {
                // Clearing keeps the list to the piles of the latest setup run.
                piles.Clear();
                foreach (CardTemple temple in new[] { CardTemple.Undead, CardTemple.Nature })
                {
                    // The pile object gets a collider and an Animator because the test later reads
                    // the Animator's state on the pile that was not taken.
                    PickupCardPileVolume pile = PixelWorldScene.MakeVolume<PickupCardPileVolume>(temple + "Deck", x =>
                    {
                        GameObject pileObject = new GameObject("PileObject");
                        pileObject.transform.SetParent(x.transform);
                        pileObject.AddComponent<BoxCollider2D>();
                        pileObject.AddComponent<Animator>();
                        Set(x, "pileObject", pileObject);
                    });
                    Set(pile, "textLines", new List<string> { "A " + temple + " deck." });
                    Set(pile, "isStarterDeck", true);
                    Set(pile, "starterDeckType", temple);
                    // Piles start inactive; the test asserts they are all active once the player
                    // regains control, so the intro is what reveals them.
                    pile.gameObject.SetActive(false);
                    piles.Add(pile);
                }
                intro = new GameObject("Intro").AddComponent<StartingIslandIntroSequencer>();
                Set(intro, "startingDeckPiles", piles);
                Wire(intro);
                // The marker at (0, -2) is what the test expects to find in
                // overworldIndoorPosition after only three frames.
                Get<Transform>(intro, "startPositionMarker").position = new Vector3(0f, -2f);
                Get<GameObject>(intro, "blockingTextBox").SetActive(false);
            });
            EngineHost.RunFrames(3);
            // Three frames in, the player object is still inactive because the drop-in is under
            // way.
            Assert.False(scene.Player.gameObject.activeSelf);
            Assert.Equal(new Vector2(0f, -2f), SaveData.Data.overworldIndoorPosition);

            // The intro has handed control back once the player component is enabled.
            scene.RunUntil(() => scene.Player.enabled, 900);
            Assert.All(piles, x => Assert.True(x.gameObject.activeSelf));
            Assert.Equal("gbc_starting_island", AudioController.Instance.BaseLoopSource.clip.name);
            // piles[1] is the Nature deck, the second temple in the loop above; choice1 on the
            // prompt accepts it.
            scene.Use(piles[1]);
            scene.RunUntil(() => Get<GameObject>(scene.TextBox, "promptParent").activeSelf);
            PixelWorldScene.Click(Get<GenericUIButton>(scene.TextBox, "choice1Button"));
            scene.RunUntil(() => StoryEventsData.EventCompleted(StoryEvent.GBCIntroCompleted));

            // Taking the Nature deck adds 20 Nature-temple cards to the collection.
            Assert.Equal(20, SaveData.Data.collection.Cards.FindAll(x => x.temple == CardTemple.Nature).Count);
            // Every pile's collider is off, including the untaken Undead one, so one pick closes
            // all piles.
            Assert.All(piles, x => Assert.False(x.GetComponent<Collider2D>().enabled));
            // piles[0] is the untaken Undead deck, which plays its fade out.
            Assert.Equal("fade out", Get<GameObject>(piles[0], "pileObject").GetComponent<Animator>().CurrentStateName);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Filled by LoadFinaleIsland. The choice listeners read this field when clicked, not when
        /// they were added.
        /// </summary>
        private StartingIslandFinaleSequencer finale;

        private List<TextChoiceVolume> choices = new List<TextChoiceVolume>();

        private PixelWorldScene LoadFinaleIsland()
        {
            return PixelWorldScene.Load(ISLAND, s =>
            {
                choices.Clear();
                finale = new GameObject("Finale").AddComponent<StartingIslandFinaleSequencer>();
                List<DialogueSpeaker> scrybes = new List<DialogueSpeaker>();
                for (int i = 0; i < 4; i++)
                {
                    // A per-iteration copy: the lambda would otherwise capture the shared loop
                    // variable and call OnScrybeSelected(4) for every choice.
                    int index = i;
                    // Choice i calls OnScrybeSelected(i). The tests show choice 1 records
                    // GBCNatureFinaleChosen, and a saved GBCTechFinaleChosen shows scrybes[2].
                    TextChoiceVolume choice = PixelWorldScene.MakeVolume<TextChoiceVolume>("Scrybe" + i);
                    Set(choice, "prompt", "Choose this scrybe?");
                    Get<EventTrigger.TriggerEvent>(choice, "choice1Event").AddListener(x => finale.OnScrybeSelected(index));
                    choice.gameObject.SetActive(false);
                    choices.Add(choice);
                    DialogueSpeaker scrybe = new GameObject("Scrybe" + i).AddComponent<DialogueSpeaker>();
                    scrybe.gameObject.SetActive(false);
                    scrybes.Add(scrybe);
                }
                Set(finale, "selectScrybeVolumes", choices);
                Set(finale, "scrybes", scrybes);
                Set(finale, "battleNPC", PixelWorldScene.MakeVolume<CardBattleNPC>("FinaleBattle", x => x.gameObject.AddComponent<ObjectSaveState>()));
                // Both conveyors start inactive; the last test expects floppyDiskConveyor2 to be
                // switched on after the finale battle.
                foreach (string conveyor in new[] { "floppyDiskConveyor", "floppyDiskConveyor2" })
                {
                    RepeatingConveyor made = new GameObject(conveyor).AddComponent<RepeatingConveyor>();
                    made.gameObject.SetActive(false);
                    Set(finale, conveyor, made);
                }
                Set(finale, "blackWhiteDistortion", new GameObject("Distortion").AddComponent<VideoGlitchBlackWhiteDistortion>());
                Set(finale, "tablets2D", new List<GameObject> { new GameObject("Tablet2D") });
                Set(finale, "tablets3D", new List<GameObject> { new GameObject("Tablet3D") });
                // The switching backdrop is found later with FindObjectOfType to check it shows
                // its finale sprite.
                StartingIslandSwitchingSprite backdrop = Wire(new GameObject("Backdrop").AddComponent<StartingIslandSwitchingSprite>());
                Wire(finale);
                Get<GameObject>(finale, "blockingTextBox").SetActive(false);
            });
        }

        [Fact]
        public void AfterTheFourBossesTheChosenScrybeIsRecordedAndTheFinaleBattleBegins()
        {
            // All four boss defeats are recorded before loading, the state in which the finale
            // offers the scrybe choice.
            foreach (StoryEvent boss in new[] { StoryEvent.GBCGrimoraDefeated, StoryEvent.GBCLeshyDefeated, StoryEvent.GBCPoeDefeated, StoryEvent.GBCMagnificusDefeated })
            {
                StoryEventsData.SetEventCompleted(boss);
            }
            // Registered so the finale battle scene can load; the test waits for
            // PixelBattleScene.SCENE to become active.
            PixelBattleScene.Register();
            PixelWorldScene scene = LoadFinaleIsland();
            EngineHost.RunFrame();
            Assert.Equal("static", AudioController.Instance.BaseLoopSource.clip.name);

            scene.RunUntil(() => choices[1].gameObject.activeSelf && scene.Player.enabled);
            // Control returns with the player between y 0.69 and 0.75.
            Assert.InRange(scene.Player.transform.position.y, 0.69f, 0.75f);
            scene.Use(choices[1]);
            scene.RunUntil(() => Get<GameObject>(scene.TextBox, "promptParent").activeSelf);
            PixelWorldScene.Click(Get<GenericUIButton>(scene.TextBox, "choice1Button"));
            scene.RunUntil(() => SceneManager.GetActiveScene().name == PixelBattleScene.SCENE, 1200);

            // Choosing choice 1 records the Nature finale, and the island stays saved as the
            // overworld scene to return to.
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.GBCNatureFinaleChosen));
            Assert.Equal(ISLAND, SaveData.Data.overworldScene);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AfterTheFinaleBattleTheIslandGlitchesAwayIntoPartThree()
        {
            // The Tech finale is already chosen, so loading takes the after-battle path instead of
            // offering choices.
            StoryEventsData.SetEventCompleted(StoryEvent.GBCTechFinaleChosen);
            PixelWorldScene scene = LoadFinaleIsland();
            EngineHost.RunFrame();
            Assert.True(Get<List<DialogueSpeaker>>(finale, "scrybes")[2].gameObject.activeSelf);
            Assert.Equal(Get<Sprite>(Object.FindObjectOfType<StartingIslandSwitchingSprite>(), "finaleSprite"), Get<SpriteRenderer>(Object.FindObjectOfType<StartingIslandSwitchingSprite>(), "switchingSpriteRenderer").sprite);

            // After 29 seconds the second conveyor and the black-and-white distortion are running.
            EngineHost.RunSeconds(29f);
            Assert.True(Get<RepeatingConveyor>(finale, "floppyDiskConveyor2").gameObject.activeSelf);
            Assert.True(Get<VideoGlitchBlackWhiteDistortion>(finale, "blackWhiteDistortion").enabled);
            EngineHost.RunUntil(() => StoryEventsData.EventCompleted(StoryEvent.Part2Completed), 600);
            // Two more frames let the switch to Part3_Cabin finish after Part2Completed is set.
            EngineHost.RunFrames(2);

            Assert.True(StoryEventsData.EventCompleted(StoryEvent.Part2Completed));
            Assert.Equal("Part3_Cabin", SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }
    }
}
