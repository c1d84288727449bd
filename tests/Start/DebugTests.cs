/*
 * Tests for debug-only components. Each test builds a minimal object graph by hand or through the
 * battle and table scene helpers. Private fields are injected by reflection. Keys are simulated
 * and frames are run before checking scene loads, saved data, server records, camera states or
 * animation triggers. Shared helpers create child objects and a two-slot collection UI.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using Parse;
using TMPro;
using Tests.Battle;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
    public class DebugTests : EngineTest
    {
        /// <summary>
        /// worldPositionStays is false, so the child keeps a zero local transform under its parent.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Gives a collection slot every renderer and badge object its fields reference, so
        /// populating the page does not hit missing references.
        /// </summary>
        private static PixelSelectableCard MakeCollectionSlot(GameObject parent, int index)
        {
            GameObject obj = Child(parent, "Slot" + index);
            PixelSelectableCard card = obj.AddComponent<PixelSelectableCard>();
            Set(card, "pixelBorder", Child(obj, "Border"));
            Set(card, "countRenderer", Child(obj, "Count").AddComponent<SpriteRenderer>());
            Set(card, "fadeRenderer", Child(obj, "Fade").AddComponent<SpriteRenderer>());
            GameObject badge = Child(obj, "NewBadge");
            Set(card, "newBadgeParent", badge);
            Set(card, "newBadgeEnglishSprite", Child(badge, "English"));
            Set(card, "newBadgeNonEnglishSprite", Child(badge, "NonEnglish"));
            return card;
        }

        /// <summary>
        /// With showAllCards, the debug UI lists playable pixel cards. Otherwise it adds
        /// addRandomCards random cards to the saved collection. The UI has two slots and previous
        /// and next page buttons.
        /// </summary>
        private static DebugCollectionUI MakeCollectionTest(bool showAllCards, int addRandomCards)
        {
            DebugCollectionUI debug = null;
            EngineHost.Build(() =>
            {
                GameObject uiObj = new GameObject("CollectionUI");
                CollectionUI ui = uiObj.AddComponent<CollectionUI>();
                Set(ui, "cardSlots", new List<PixelSelectableCard> { MakeCollectionSlot(uiObj, 0), MakeCollectionSlot(uiObj, 1) });
                Set(ui, "previousPageButton", Child(uiObj, "Previous").AddComponent<GenericUIButton>());
                Set(ui, "nextPageButton", Child(uiObj, "Next").AddComponent<GenericUIButton>());
                debug = new GameObject("DebugCollection").AddComponent<DebugCollectionUI>();
                Set(debug, "showAllCards", showAllCards);
                Set(debug, "addRandomCardsToCollection", addRandomCards);
                Set(debug, "ui", ui);
            });
            return debug;
        }

        /// <summary>
        /// Shift+T triggers a face static flash on P03. The TextDisplayer is built alongside
        /// because the P03 controller is set up with one in the scene.
        /// </summary>
        [Fact]
        public void ShiftTFlashesStaticOnTheP03Face()
        {
            P03AnimationController p03 = null;
            GameObject staticMask = null;
            EngineHost.Build(() =>
            {
                GameObject text = new GameObject("TextDisplayer");
                TextDisplayer displayer = text.AddComponent<TextDisplayer>();
                Set(displayer, "textMesh", Child(text, "Text").AddComponent<UnityEngine.UI.Text>());
                GameObject triangleParent = Child(text, "TriangleParent");
                Set(displayer, "triangleAnim", Child(triangleParent, "Triangle").AddComponent<Animator>());
                Set(displayer, "triangleImage", Child(triangleParent, "TriangleImage").AddComponent<UnityEngine.UI.Image>());
                System.Type styleType = typeof(TextDisplayer).GetNestedType("SpeakerTextStyle", System.Reflection.BindingFlags.NonPublic);
                // SpeakerTextStyle is a private nested type, so it is created through Activator
                // with non-public constructors allowed.
                Set(displayer, "defaultStyle", System.Activator.CreateInstance(styleType, true));

                GameObject obj = new GameObject("P03");
                p03 = obj.AddComponent<P03AnimationController>();
                GameObject head = Child(obj, "Head");
                Set(p03, "headAnim", head.AddComponent<Animator>());
                Set(p03, "bodyMaterial", new Material());
                Set(p03, "antenna", Child(head, "Antenna"));
                GameObject faces = Child(head, "Faces");
                P03FaceRenderer faceRenderer = faces.AddComponent<P03FaceRenderer>();
                staticMask = Child(faces, "Static");
                staticMask.AddComponent<SpriteRenderer>();
                staticMask.SetActive(false);
                Set(faceRenderer, "staticMask", staticMask);
                Set(p03, "faceRenderer", faceRenderer);
                new GameObject("DebugKeys").AddComponent<TriggerP03Anim>();
            });
            EngineHost.RunFrame();
            // T without Shift leaves the static mask hidden.
            Input.TapKey(KeyCode.T);
            EngineHost.RunFrames(2);
            Assert.False(staticMask.activeSelf);

            Input.SetKey(KeyCode.LeftShift, true);
            Input.TapKey(KeyCode.T);
            EngineHost.RunFrames(2);

            Assert.True(staticMask.activeSelf);
            // The flash also sets the head animator's "switch" trigger.
            Assert.True(Get<Animator>(p03, "headAnim").IsTriggerSet("switch"));
            EngineHost.RunSeconds(0.2f);
            // Within 0.2 s the static mask hides again.
            Assert.False(staticMask.activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// With showAllCards the UI holds 32 cards, all GBCPlayable. The first slot shows the first
        /// card. Holding Space loads the pixel test battle scene.
        /// </summary>
        [Fact]
        public void TheCollectionTestShowsEveryPlayablePixelCardAndSpaceStartsABattle()
        {
            DebugCollectionUI debug = MakeCollectionTest(true, 0);
            CollectionUI ui = Get<CollectionUI>(debug, "ui");

            List<CardInfo> shown = Get<List<CardInfo>>(ui, "cards");
            Assert.Equal(32, shown.Count);
            Assert.All(shown, c => Assert.Contains(CardMetaCategory.GBCPlayable, c.metaCategories));
            // Assert.Same checks that the slot holds the very CardInfo instance from the list.
            Assert.Same(shown[0], ui.GetComponentInChildren<PixelSelectableCard>().Info);

            Input.SetKey(KeyCode.Space, true);
            EngineHost.RunFrame();

            Assert.Equal("test_GBC_cardbattle", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Filling the collection adds exactly the requested number of random cards to the save.
        /// </summary>
        [Fact]
        public void TheCollectionTestCanFillTheSavedCollectionWithRandomCards()
        {
            int before = SaveData.Data.collection.Cards.Count;

            DebugCollectionUI debug = MakeCollectionTest(false, 3);

            Assert.Equal(before + 3, SaveData.Data.collection.Cards.Count);
            // The UI displays the saved collection list itself, not a copy.
            Assert.Same(SaveData.Data.collection.Cards, Get<List<CardInfo>>(Get<CollectionUI>(debug, "ui"), "cards"));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// With encounter generation off, the battle takes its turn plan and starting board from
        /// the component's fields. Arrays index board slots: Stoat goes in player slot 0 and
        /// Squirrel in opponent slot 1.
        /// </summary>
        [Fact]
        public void TheDebugEncounterStartsABattleFromItsInspectorSettings()
        {
            BattleScene scene = BattleScene.Build(s =>
            {
                DebugEncounter debug = new GameObject("DebugEncounter").AddComponent<DebugEncounter>();
                Set(debug, "generateEncounter", false);
                Set(debug, "opponentTurnPlan", new List<List<CardInfo>> { new List<CardInfo> { CardLoader.GetCardByName("Wolf") } });
                Set(debug, "playerStartCards", new[] { CardLoader.GetCardByName("Stoat"), null, null, null });
                Set(debug, "opponentStartCards", new[] { null, CardLoader.GetCardByName("Squirrel"), null, null });
            });
            // Four Squirrels give the player a known deck for the draw phase.
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel");

            Assert.True(scene.RunUntilMainPhase());

            Assert.Equal("Stoat", scene.PlayerSlots[0].Card.Info.name);
            Assert.Equal("Squirrel", scene.OpponentSlots[1].Card.Info.name);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// A post-tutorial run is started first so the table scene has run state. The debug node's
        /// card-choices data then deals three selectable cards.
        /// </summary>
        [Fact]
        public void TheDebugSpecialNodeStartsItsNodeSequenceOnTheTable()
        {
            Tests.Run.MapTravelTests.StartPostTutorialRun();
            Tests.Run.TableScene scene = Tests.Run.TableScene.Build(s =>
            {
                DebugSpecialNode debug = new GameObject("DebugSpecialNode").AddComponent<DebugSpecialNode>();
                debug.debugNodeData = new CardChoicesNodeData();
            });

            // Waits up to 600 iterations for the three choices to appear.
            Assert.True(EngineHost.RunUntil(() => scene.CardChoices.GetComponentsInChildren<SelectableCard>().Length == 3, 600));
        }

        /// <summary>
        /// Starting the component logs a Parse user in. Key 1 uploads a tele card and stores its
        /// id. Keys 3 then 4 leave the server record's status at PlayerSucceeded.
        /// </summary>
        [Fact]
        public void NumberKeysUploadATeleCardAndSetAndReadItsStatus()
        {
            DebugNetworking debug = Make<DebugNetworking>();
            EngineHost.RunFrame();
            Assert.NotNull(ParseUser.CurrentUser);

            Input.TapKey(KeyCode.Alpha1);
            EngineHost.RunFrames(2);
            string id = Get<string>(debug, "teleCardId");
            Assert.NotNull(id);

            Input.TapKey(KeyCode.Alpha3);
            EngineHost.RunFrames(2);
            Input.TapKey(KeyCode.Alpha4);
            EngineHost.RunFrames(2);

            // Result blocks until the query for the stored id completes.
            ParseObject stored = ParseObject.GetQuery("TeleCard").GetAsync(id).Result;
            Assert.Equal((int)NetworkManager.TeleCardStatus.PlayerSucceeded, stored.Get<int>("status"));
            // The Parse SDK is running on its Unity platform implementation.
            Assert.IsType<ParseUnityPlatform>(ParseTargetPlatform.CurrentPlatform);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The tool's output must match SimpleCryptoUtil.Encrypt on the same text and key, so the
        /// test ties the tool to that function rather than to a fixed string.
        /// </summary>
        [Fact]
        public void TheEncryptToolWritesTheResultToItsOutputField()
        {
            DebugEncryption tool = Make<DebugEncryption>(setup: t =>
            {
                Set(t, "textInput", Child(t.gameObject, "Text").AddComponent<TMP_InputField>());
                Set(t, "cipherInput", Child(t.gameObject, "Cipher").AddComponent<TMP_InputField>());
                Set(t, "outputText", Child(t.gameObject, "Output").AddComponent<TMP_InputField>());
            });
            Get<TMP_InputField>(tool, "textInput").text = "plain words";
            Get<TMP_InputField>(tool, "cipherInput").text = "key";

            tool.Encrypt();

            Assert.Equal(SimpleCryptoUtil.Encrypt("plain words", "key"), Get<TMP_InputField>(tool, "outputText").text);
        }

        /// <summary>
        /// Both cameras start enabled. With debug keys on, Backquote+1 turns the perspective camera
        /// off and Backquote+2 turns the ortho camera off. With debug keys off, nothing changes.
        /// </summary>
        [Theory]
        [InlineData(true, KeyCode.Alpha1, false, true)]
        [InlineData(true, KeyCode.Alpha2, true, false)]
        [InlineData(false, KeyCode.Alpha1, true, true)]
        public void BackquoteWithANumberTogglesAUICameraWhenDebugKeysAreOn(bool debugKeys, KeyCode number, bool perspectiveOn, bool orthoOn)
        {
            // This is a static flag, so its value carries over to any later code in the same
            // process.
            ScriptDefines.DEBUG_KEYS_ENABLED = debugKeys;
            Camera perspective = Make<Camera>("PerspectiveUICam");
            Camera ortho = Make<Camera>("OrthoUICam");
            Make<DebugToggleUICams>(setup: d =>
            {
                Set(d, "perspectiveUICam", perspective);
                Set(d, "orthoUICam", ortho);
            });
            Input.SetKey(KeyCode.BackQuote, true);
            Input.TapKey(number);

            EngineHost.RunFrames(2);

            Assert.Equal(perspectiveOn, perspective.enabled);
            Assert.Equal(orthoOn, ortho.enabled);
        }
    }
}
