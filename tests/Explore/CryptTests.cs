using System.Collections.Generic;
using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class CryptTests : EngineTest
    {
        [Fact]
        public void TheCryptWakesInTheDarkAndTheThirdEpitaphPieceSinksTheTombstoneForTheReveal()
        {
            CryptEpitaphSlotInteractable slot = null;
            List<HoldableInteractable> pieces = new List<HoldableInteractable>();
            Cabin c = Cabin.BuildCrypt(b =>
            {
                slot = Cabin.Add<CryptEpitaphSlotInteractable>("EpitaphSlot", b.Seat);
                Set(slot, "tombstoneParent", Cabin.Obj("Tombstone").transform);
                Set(slot, "tombstoneAnim", Cabin.Obj("TombstoneModel").transform);
                for (int i = 0; i < 3; i++)
                {
                    pieces.Add(Cabin.ShelfItem<HoldableInteractable>("Piece" + i, b.Seat, LookDirection.North));
                }
            });
            EngineHost.RunFrame();
            Assert.Equal(GameState.FirstPerson3D, c.Crypt.CurrentGameState);
            Assert.True(c.Player.MoveLocked && !ExplorableAreaManager.Instance.HangingLight.gameObject.activeSelf);
            EngineHost.RunSeconds(6f);
            Assert.True(!c.Player.MoveLocked && Get<List<Light>>(c.Crypt, "additionalEnvironmentLights")[0].enabled);

            for (int i = 0; i < 2; i++)
            {
                Cabin.Click(pieces[i]);
                Cabin.Click(slot);
                EngineHost.RunSeconds(0.3f);
                Assert.True(!pieces[i].gameObject.activeSelf && slot.CurrentHoldable == null);
            }
            Cabin.Click(pieces[2]);
            Cabin.Click(slot);
            Assert.Equal(pieces[2], slot.CurrentHoldable);
            Assert.True(c.Player.MoveLocked);
            EngineHost.RunSeconds(6.1f);
            Assert.Equal(-11f, Get<Transform>(slot, "tombstoneParent").position.y, 2);
            Assert.True(ExplorableAreaManager.Instance.HangingLight.gameObject.activeSelf);
            Assert.Equal("candle_light", Get<GameObject>(c.Crypt, "gameTableCandlesParent").GetComponentInChildren<Animator>().CurrentStateName);
            TableScene.RunClickingThrough(() => !c.Player.MoveLocked);
            Assert.True(Get<GameObject>(c.Crypt, "gravestoneNavZone").activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AtTheEndTheTableGlitchesAwayGrimoraShakesHandsAndTheCabinLoads()
        {
            MainInputInteractable hand = null;
            GameObject terminal = null;
            Cabin.BuildCrypt(b =>
            {
                GrimoraAnimationController grimora = Cabin.Obj("Grimora").AddComponent<GrimoraAnimationController>();
                Set(grimora, "headAnim", Cabin.Child<Animator>("Head", grimora));
                Set(grimora, "hand", hand = Cabin.Add<MainInputInteractable>("Hand", b.Seat, parent: grimora.transform));
                FinaleDeletionWindow window = Cabin.Obj("DeletionWindow").AddComponent<FinaleDeletionWindow>();
                window.gameObject.AddComponent<RectTransform>();
                foreach (string text in new[] { "fileText", "headerText", "headerTextShadow" })
                {
                    Set(window, text, Cabin.Child<TMPro.TextMeshProUGUI>(text, window));
                }
                Set(window, "barImage", Cabin.Child<UnityEngine.UI.Image>("Bar", window));
                Set(window, "shineImage", Cabin.Child<UnityEngine.UI.Image>("Shine", window));
                FinaleDeletionWindowManager files = Cabin.Obj("FinaleDeletionCanvas").AddComponent<FinaleDeletionWindowManager>();
                Set(files, "mainWindow", window);
                Set(files, "deleteTimingCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
                RuleBookController book = Cabin.Obj("RuleBook").AddComponent<RuleBookController>();
                Cabin.Parts(book, "rigParent");
                Set(book, "bookAnim", Cabin.Child<Animator>("Book", book));
                Set(book, "bookInfo", ScriptableObject.CreateInstance<RuleBookInfo>());
                Get<RuleBookInfo>(book, "bookInfo").pageRanges = new List<PageRangeInfo>();
                terminal = Cabin.Obj("CommandLine", UIManager.Instance.transform);
                CommandLineTextDisplayer commandLine = terminal.AddComponent<CommandLineTextDisplayer>();
                GBC.PixelText line = Cabin.Child<GBC.PixelText>("Line", terminal.transform);
                Set(line, "mainText", line.gameObject.AddComponent<UnityEngine.UI.Text>());
                Set(commandLine, "pixelTexts", new List<GBC.PixelText> { line });
                Set(commandLine, "playSegmentOnStart", Resources.Load<CommandLineTextSegment>("Data/CommandLineText/CommandLine_NewGame"));
                terminal.SetActive(false);
                Set(TableVisualEffectsManager.Instance, "dustParticles", Cabin.Child<ParticleSystem>("Dust", terminal.transform));
            });
            EngineHost.RunFrame();
            hand.SetEnabled(false);
            GrimoraGameFlowManager flow = (GrimoraGameFlowManager)GameFlowManager.Instance;
            CombatBell3D bell = ((BoardManager3D)BoardManager.Instance).Bell as CombatBell3D;
            flow.StartCoroutine(flow.EndSceneSequence());
            EngineHost.RunSeconds(1f);
            Assert.True(bell == null);
            TableScene.RunClickingThrough(() => hand.Enabled, 1200);
            Cabin.Click(hand);
            Assert.True(EngineHost.RunUntil(() => terminal.activeSelf, 1200));
            Assert.True(EngineHost.RunUntil(() => StoryEventsData.EventCompleted(StoryEvent.FinaleCryptCompleted), 6000));
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.Part3Completed));
            EngineHost.RunSeconds(3.1f);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.Part3Completed));
            Assert.Equal("Part1_Cabin", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }
    }
}
