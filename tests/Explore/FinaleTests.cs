/*
 * Runs the finale sequences of the cabin and the crypt. FinaleCabin builds a cabin with a
 * flickering hanging light, flags the run's Leshy boss battle and runs one frame, which puts a
 * finale sequencer on the flow. Crypt builds the finale_grimora table with a crypt manager and a
 * Grimora flow, stores that flow in the crypt field, then lets the caller add more objects. The
 * tests cover the dark first-person start that leads to Leshy, the demo's taunts and quit, the
 * epitaph puzzle that sinks the tombstone, and the end sequence that loads the cabin scene.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Explore
{
    public class FinaleTests : EngineTest
    {
        /// <summary>
        /// Set by Crypt during the build callback; it stays null in tests that do not build the
        /// crypt.
        /// </summary>
        private GrimoraGameFlowManager crypt;

        // The crypt: its area manager and flow (candles, gravestone zone, one extra light).
        private Cabin Crypt(System.Action<Cabin> extra)
        {
            return Cabin.BuildOnTable("finale_grimora", c =>
            {
                Wire(BattleScene.Obj("Crypt").AddComponent<CryptManager>());
                crypt = BattleScene.Obj("GameFlowManager").AddComponent<GrimoraGameFlowManager>();
                Cabin.Parts(crypt, "gameTableCandlesParent", "gravestoneNavZone");
                // One animated candle under the candle parent, whose state is checked after the
                // reveal.
                Cabin.Child<Animator>("Candle", Get<GameObject>(crypt, "gameTableCandlesParent").transform);
                Set(crypt, "additionalEnvironmentLights", new List<Light> { Cabin.Child<Light>("Lamp", crypt) });
                Wire(crypt);
                // The caller's additions run last, after the flow has been wired.
                extra(c);
            });
        }

        // A run whose Leshy battle is pending: the finale sequencer joins the flow.
        private static Cabin FinaleCabin()
        {
            Cabin c = Cabin.Build(b => b.Room.HangingLight.gameObject.AddComponent<FlickerLight>());
            // Set after Build, and one frame runs before returning, so the flow picks up the boss
            // battle on that frame.
            RunState.Run.leshyBossBattle = true;
            EngineHost.RunFrame();
            return c;
        }

        [Fact]
        public void TheFinaleCabinStartsDarkInFirstPersonRelightsOneLampAndTheTableLeadsToLeshy()
        {
            Cabin c = FinaleCabin();
            Assert.IsType<FinaleGameFlowSequencer>(c.Scene.Flow.SpecialSequencer);
            // The cabin starts in first person with both movement and looking locked.
            Assert.True(c.Scene.Flow.CurrentGameState == GameState.FirstPerson3D && c.Player.MoveLocked && c.Player.LookLocked);
            EngineHost.RunSeconds(3f);
            // Three seconds in, every light, the candle holder and the wardrobe are all off.
            Assert.False(c.Room.HandLight.gameObject.activeSelf || c.Room.HangingLight.gameObject.activeSelf || CandleHolder.Instance.gameObject.activeSelf || c.Room.PuzzleWardrobe.activeSelf);
            // Clicking through until movement unlocks relights only the hanging light and the
            // candle holder, and the flame plays its candle_light state.
            TableScene.RunClickingThrough(() => !c.Player.MoveLocked);
            Assert.True(c.Room.HangingLight.gameObject.activeSelf && CandleHolder.Instance.gameObject.activeSelf && c.Room.HangingLightFlame.CurrentStateName == "candle_light");
            Assert.Equal(new Vector3(0f, 10f, 0.7f), c.Room.HangingLight.transform.position);

            c.ReturnToTable();
            // Returning to the table must reach a card battle within a limit of 600, against the
            // Leshy boss.
            Assert.True(EngineHost.RunUntil(() => c.Scene.Flow.CurrentGameState == GameState.CardBattle, 600));
            Assert.Equal(Opponent.Type.LeshyBoss, TurnManager.Instance.Opponent.OpponentType);

            // The last candle blown out in the finale marks the next tutorial run done.
            StoryEventsData.EraseEvent(StoryEvent.TutorialRun3Completed);
            // With zero lives, this blown-out candle is the last one.
            RunState.Run.playerLives = 0;
            c.Battle.Run(c.Scene.Flow.SpecialSequencer.CandleBlownOut());
            Assert.True(Cabin.Done(StoryEvent.TutorialRun3Completed) && ProgressionData.LearnedMechanic(MechanicsConcept.AdvancedCards));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheDemoTauntsThreeTimesScreamsAndQuitsInsteadOfTheFinale()
        {
            // The demo define is a static flag turned on before the cabin is built.
            ScriptDefines.STEAM_DEMO = true;
            FinaleCabin();
            // Within 600 the dialogue must contain SPOILERS, and within 1200 more the game asks to
            // quit, with the hanging light left off.
            Assert.True(TableScene.RunClickingThrough(() => Cabin.Line.Contains("SPOILERS"), 600));
            Assert.True(TableScene.RunClickingThrough(() => EngineHost.QuitRequested, 1200));
            Assert.False(ExplorableAreaManager.Instance.HangingLight.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheCryptWakesInTheDarkAndTheThirdEpitaphPieceSinksTheTombstoneForTheReveal()
        {
            CryptEpitaphSlotInteractable slot = null;
            List<HoldableInteractable> pieces = new List<HoldableInteractable>();
            Cabin c = Crypt(b =>
            {
                slot = Wire(Cabin.Add<CryptEpitaphSlotInteractable>("EpitaphSlot", b.Seat));
                // Three identical pieces on the north shelf. Only the third one placed triggers
                // the reveal.
                for (int i = 0; i < 3; i++)
                {
                    pieces.Add(Cabin.ShelfItem<HoldableInteractable>("Piece" + i, b.Seat, LookDirection.North));
                }
            });
            EngineHost.RunFrame();
            // On the first frame the crypt is dark, in first person, with movement locked.
            Assert.True(crypt.CurrentGameState == GameState.FirstPerson3D && c.Player.MoveLocked && !ExplorableAreaManager.Instance.HangingLight.gameObject.activeSelf);
            EngineHost.RunSeconds(6f);
            // After six seconds, movement is free and the extra lamp is on.
            Assert.True(!c.Player.MoveLocked && Get<List<Light>>(crypt, "additionalEnvironmentLights")[0].enabled);

            for (int i = 0; i < 2; i++)
            {
                Cabin.Click(pieces[i]);
                Cabin.Click(slot);
                EngineHost.RunSeconds(0.3f);
                // Each of the first two pieces vanishes after 0.3 seconds and leaves the slot
                // empty again.
                Assert.True(!pieces[i].gameObject.activeSelf && slot.CurrentHoldable == null);
            }
            Cabin.Click(pieces[2]);
            Cabin.Click(slot);
            // The third piece stays in the slot and locks movement at once.
            Assert.True(slot.CurrentHoldable == pieces[2] && c.Player.MoveLocked);
            EngineHost.RunSeconds(6.1f);
            // After 6.1 seconds the tombstone has sunk to y -11. The hanging light and the table
            // candles are back on.
            Assert.Equal(-11f, Get<Transform>(slot, "tombstoneParent").position.y, 2);
            Assert.True(ExplorableAreaManager.Instance.HangingLight.gameObject.activeSelf);
            Assert.Equal("candle_light", Get<GameObject>(crypt, "gameTableCandlesParent").GetComponentInChildren<Animator>().CurrentStateName);
            TableScene.RunClickingThrough(() => !c.Player.MoveLocked);
            // The gravestone zone appears only once the reveal dialogue has been clicked through.
            Assert.True(Get<GameObject>(crypt, "gravestoneNavZone").activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AtTheEndTheTableGlitchesAwayGrimoraShakesHandsAndTheCabinLoads()
        {
            MainInputInteractable hand = null;
            GameObject terminal = null;
            Crypt(b =>
            {
                GrimoraAnimationController grimora = BattleScene.Obj("Grimora").AddComponent<GrimoraAnimationController>();
                Set(grimora, "hand", hand = Cabin.Add<MainInputInteractable>("Hand", b.Seat, parent: grimora.transform));
                Wire(grimora);
                // The same flat curve with a single key, valued 1.
                Set(Wire(BattleScene.Obj("FinaleDeletionCanvas").AddComponent<FinaleDeletionWindowManager>()), "deleteTimingCurve", new AnimationCurve(new Keyframe(0f, 1f)));
                RuleBookController book = Wire(BattleScene.Obj("RuleBook").AddComponent<RuleBookController>());
                // The rule book gets an empty list of page ranges.
                Set(book, "bookInfo", new RuleBookInfo { pageRanges = new List<PageRangeInfo>() });
                terminal = BattleScene.Obj("CommandLine", UIManager.Instance.transform);
                CommandLineTextDisplayer commandLine = terminal.AddComponent<CommandLineTextDisplayer>();
                Set(commandLine, "pixelTexts", new List<GBC.PixelText> { Wire(Cabin.Child<GBC.PixelText>("Line", terminal.transform)) });
                Set(commandLine, "playSegmentOnStart", Resources.Load<CommandLineTextSegment>("Data/CommandLineText/CommandLine_NewGame"));
                // The terminal starts hidden; the end sequence is expected to show it.
                terminal.SetActive(false);
                Set(TableVisualEffectsManager.Instance, "dustParticles", Cabin.Child<ParticleSystem>("Dust", terminal.transform));
            });
            EngineHost.RunFrame();
            // Disabled first, so the later wait for hand.Enabled can only end once the sequence
            // enables the hand.
            hand.SetEnabled(false);
            // Cast to Component so that == null uses Unity's destroyed-object check once the table
            // glitches away.
            Component bell = (Component)((BoardManager3D)BoardManager.Instance).Bell;
            GameFlowManager.Instance.StartCoroutine(((GrimoraGameFlowManager)GameFlowManager.Instance).EndSceneSequence());
            EngineHost.RunSeconds(1f);
            Assert.True(bell == null);
            TableScene.RunClickingThrough(() => hand.Enabled, 1200);
            Cabin.Click(hand);
            // The terminal must appear within a limit of 1200, and the crypt completes within
            // 6000.
            Assert.True(EngineHost.RunUntil(() => terminal.activeSelf, 1200) && EngineHost.RunUntil(() => Cabin.Done(StoryEvent.FinaleCryptCompleted), 6000));
            Assert.False(Cabin.Done(StoryEvent.Part3Completed));
            // Part 3 only counts as completed 3.1 seconds after the crypt event, and then the
            // cabin scene is active.
            EngineHost.RunSeconds(3.1f);
            Assert.True(Cabin.Done(StoryEvent.Part3Completed));
            Assert.Equal("Part1_Cabin", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }
    }
}
