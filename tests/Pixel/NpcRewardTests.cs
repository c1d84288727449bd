/*
 * Drives figures that hand out rewards through a loaded world scene and checks what they leave in
 * the save and the scene. Each test builds its component inside the scene-load callback and runs
 * one frame. It then calls the component's entry method directly or through the scene helpers and
 * advances engine time. Two tests reload, by scene or from file, to show the written state comes
 * back, and every test ends by requiring that the engine logged no errors.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The bonelord and his casket, the mycologists' fusion, and the bots and wizards that leave
    /// their post once beaten.
    /// </summary>
    public class NpcRewardTests : EngineTest
    {
        /// <summary>
        /// The first OnDialogueEventCompleted leaves the rewards hidden and only the second shows
        /// them. The hornlessHeadSprite swap and the glitch overlay are checked as effects of that
        /// second call. The reload shows the rewards coming back active.
        /// </summary>
        [Fact]
        public void BonelordGivesHisRewardsOnlyOnTheSecondTalkAndKeepsThemGiven()
        {
            BonelordNPC bonelord = null;
            System.Action<PixelWorldScene> build = s => bonelord = Wire(new GameObject("Bonelord").AddComponent<BonelordNPC>());
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Domain", build);
            EngineHost.RunFrame();
            GameObject rewards = Get<GameObject>(bonelord, "bonelordRewardsParent");
            Assert.False(rewards.activeSelf);

            // The event is marked played before each completion callback, once per talk; after the
            // first one the rewards must still be hidden.
            DialogueEventsData.MarkEventPlayed("BonelordDomain1");
            bonelord.OnDialogueEventCompleted();
            Assert.False(rewards.activeSelf);
            DialogueEventsData.MarkEventPlayed("BonelordDomain1");
            bonelord.OnDialogueEventCompleted();

            Assert.True(rewards.activeSelf);
            Assert.Equal(Get<Sprite>(bonelord, "hornlessHeadSprite"), Get<SpriteRenderer>(bonelord, "bonelordHead").sprite);
            // The overlay belongs to the ScreenGlitchEffect found through the scene's effects
            // layer, so its active flag shows the glitch was started.
            Assert.True(Get<GameObject>(scene.Effects.EffectsLayer.GetEffect<ScreenGlitchEffect>(), "glitchOverlay").activeSelf);
            SceneManager.LoadScene("GBC_Domain");
            EngineHost.RunFrame();
            // Read through bonelord again after the reload, not through the rewards variable
            // captured before it.
            Assert.True(Get<GameObject>(bonelord, "bonelordRewardsParent").activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// With GBCObolFound completed, TriggerEvent locks the player; seven seconds later control
        /// is back, the casket sits at x -0.44, PART2_SPECIAL3 is unlocked and GBCObolGiven is
        /// completed. Without it, none of those happen and the casket stays at x 0.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CasketTakesTheObolAndMovesAsideOrStaysShut(bool obolFound)
        {
            if (obolFound)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.GBCObolFound);
            }
            BonelordCasketEvent casket = null;
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Domain", s =>
            {
                casket = new GameObject("Casket").AddComponent<BonelordCasketEvent>();
                // The lid volume gets its own ObjectSaveState through its saveState field before
                // the casket takes it as its container.
                ContainerVolume container = PixelWorldScene.MakeVolume<ContainerVolume>("CasketLid", c => Set(c, "saveState", c.gameObject.AddComponent<ObjectSaveState>()));
                Set(casket, "container", container);
                Wire(casket);
            });
            EngineHost.RunFrame();

            casket.TriggerEvent();
            Assert.False(scene.Player.enabled);
            // Seven seconds are run in one go, and the checks below expect the whole sequence to
            // have ended by then.
            EngineHost.RunSeconds(7f);

            Assert.True(scene.Player.enabled);
            Assert.Equal(obolFound ? -0.44f : 0f, casket.transform.position.x, 3);
            Assert.Equal(obolFound, SaveManager.SaveFile.unlockedAchievements.Contains(Achievement.PART2_SPECIAL3));
            Assert.Equal(obolFound, StoryEventsData.EventCompleted(StoryEvent.GBCObolGiven));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// With three collected Stoats the fusion is offered: two are sacrificed, leaving one Stoat
        /// beside the new Amalgam, and both deck copies go (deck 2 to 0). With one Stoat nothing is
        /// offered, so the collection keeps its single Stoat and the deck keeps 2.
        /// </summary>
        [Theory]
        [InlineData(3, true)]
        [InlineData(1, false)]
        public void MycologistsFuseTwoCopiesIntoTheirCard(int copies, bool offered)
        {
            for (int i = 0; i < copies; i++)
            {
                SaveManager.SaveFile.CollectGBCCard(CardLoader.GetCardByName("Stoat"));
            }
            // Two deck copies are added in both cases; the final deck count shows whether the
            // fusion took them.
            SaveData.Data.deck.AddCard(CardLoader.GetCardByName("Stoat"));
            SaveData.Data.deck.AddCard(CardLoader.GetCardByName("Stoat"));
            MycologistsDialogueNPC mycologists = null;
            SingleCardGainUI gainUi = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                // The gain screen gets an exit button, a selectable card and a preview panel
                // before wiring; the test waits for it to be active and leaves it with Backspace.
                gainUi = new GameObject("SingleCardGainUI").AddComponent<SingleCardGainUI>();
                PixelWorldScene.MakeExitButton(gainUi);
                Set(gainUi, "selectableCard", PixelWorldScene.MakeSelectableCard(gainUi, "Card"));
                Set(gainUi, "previewPanel", Wire(new GameObject("Preview").AddComponent<CardPreviewPanel>()));
                Wire(gainUi);
                mycologists = PixelWorldScene.MakeVolume<MycologistsDialogueNPC>("Mycologists", x =>
                {
                    Set(x, "requiredCards", new List<CardInfo> { CardLoader.GetCardByName("Stoat") });
                    Set(x, "fusedCards", new List<CardInfo> { CardLoader.GetCardByName("Amalgam") });
                });
            });
            EngineHost.RunFrame();

            scene.Use(mycologists);
            if (offered)
            {
                // The prompt appears once the offer line is shown; its plain text is checked
                // before choice1Button accepts.
                scene.RunUntil(() => Get<GameObject>(scene.TextBox, "promptParent").activeSelf);
                PixelText shown = Get<PixelText>(Get<PixelSequentialText>(scene.TextBox, "text"), "pixelText");
                Assert.Equal("Sacrifice 2 of your Stoat cards?", TextBoxReader.Plain(shown.Text));
                PixelWorldScene.Click(Get<GenericUIButton>(scene.TextBox, "choice1Button"));
                scene.RunUntil(() => gainUi.Active);
                Input.TapKey(KeyCode.Backspace);
            }
            // Both paths end when the player regains control, then 1.5 more seconds pass before
            // the save is read.
            scene.RunUntil(() => scene.Player.enabled);
            EngineHost.RunSeconds(1.5f);

            List<string> collection = SaveData.Data.collection.Cards.ConvertAll(x => x.name);
            Assert.Equal(offered ? new List<string> { "Stoat", "Amalgam" } : new List<string> { "Stoat" }, collection);
            Assert.Equal(offered ? 0 : 2, SaveData.Data.deck.Cards.Count);
            Assert.Equal(offered, StoryEventsData.EventCompleted(StoryEvent.MycologistHutKeyShown));
            Assert.Equal(0, SaveData.Data.fusedCardsIndex);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// GlitchOut hides the body at once. A few frames later the player is locked, and the pack
        /// screen appears with its exit button. Leaving it ends with one pack opened, five cards
        /// collected and a true object state saved under GBC_Tower.
        /// </summary>
        [Fact]
        public void MagnificusGlitchesOutThenHandsOverHisPacks()
        {
            MagnificusNPC magnificus = null;
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Tower", s =>
            {
                PackOpeningUI packs = new GameObject("PackOpeningUI").AddComponent<PackOpeningUI>();
                PixelWorldScene.MakeExitButton(packs);
                List<PixelSelectableCard> cards = new List<PixelSelectableCard>();
                // Five selectable cards, so the one opened pack adds the five cards counted at the
                // end.
                for (int i = 0; i < 5; i++)
                {
                    cards.Add(PixelWorldScene.MakeSelectableCard(packs, "Card" + i));
                }
                Set(packs, "cards", cards);
                Set(packs, "previewPanel", Wire(new GameObject("Preview").AddComponent<CardPreviewPanel>()));
                Set(packs, "openPackClip", new AnimationClip { length = 0.5f });
                Set(packs, "packSprites", new List<PackOpeningUI.PackSprites> { new PackOpeningUI.PackSprites { packType = CardTemple.Wizard } });
                Wire(packs);
                magnificus = new GameObject("Magnificus").AddComponent<MagnificusNPC>();
                magnificus.gameObject.AddComponent<ObjectSaveState>();
                GainCardPacks gain = magnificus.gameObject.AddComponent<GainCardPacks>();
                Set(gain, "packTypes", new List<CardTemple> { CardTemple.Wizard });
                Set(magnificus, "npcVolume", PixelWorldScene.MakeVolume<CardBattleNPC>("MagnificusBattle", x => x.gameObject.AddComponent<ObjectSaveState>()));
                Wire(magnificus);
            });
            EngineHost.RunFrame();

            magnificus.GlitchOut();
            Assert.False(Get<SpriteRenderer>(magnificus, "bodyRenderer").gameObject.activeSelf);
            EngineHost.RunFrames(3);
            Assert.False(scene.Player.enabled);
            scene.RunUntil(() => PackOpeningUI.instance.Active && Get<GenericUIButton>(PackOpeningUI.instance, "exitButton").gameObject.activeSelf);
            Input.TapKey(KeyCode.Backspace);
            scene.RunUntil(() => SaveData.Data.packsOpened == 1 && scene.Player.enabled);
            EngineHost.RunFrames(3);

            Assert.Equal(5, SaveData.Data.collection.Cards.Count);
            // Reading the save back from file shows the object state reached the file, not only
            // the in-memory data.
            SaveManager.LoadFromFile();
            Assert.True(SaveData.Data.objectStates.Exists(x => x.sceneName == "GBC_Tower" && x.boolVal));
            AssertNoEngineErrors();
        }
    }
}
