/*
 * Tests the pixel deck editor and AutoDeckBuilder.CompleteDeck by seeding SaveData's collection
 * and checking the saved deck along with the editor's texts and buttons. Cards expands name/count
 * pairs into card lists. OpenEditor appends those cards to the collection, empties the deck,
 * assembles the menu hierarchy inside EngineHost.Build, and only then calls Initialize and runs a
 * frame. Click aims the simulated 2D pointer at one component's collider before tapping the mouse.
 * The three CompleteDeck tests build no scene and call the builder directly.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The deck editor of the pixel menu and its auto-complete.
    /// </summary>
    public class DeckBuildingTests : EngineTest
    {
        /// <summary>
        /// Expands the pairs in spec order, adding count cards from CardLoader.GetCardByName for
        /// each pair. For example, (Stoat, 3), (Wolf, 2) gives five entries: three Stoats, then two
        /// Wolves. A pair with a count of zero or less adds nothing.
        /// </summary>
        private static List<CardInfo> Cards(params (string name, int count)[] spec)
        {
            List<CardInfo> cards = new List<CardInfo>();
            foreach ((string name, int count) in spec)
            {
                for (int i = 0; i < count; i++)
                {
                    cards.Add(CardLoader.GetCardByName(name));
                }
            }
            return cards;
        }

        /// <summary>
        /// The menu's card library object with the editor, as the menu opens it (set active, then
        /// Initialize).
        /// </summary>
        private static DeckBuildingUI OpenEditor(List<CardInfo> collection)
        {
            // The collection is appended to rather than replaced, and the deck is cleared, so
            // every editor opens with an empty deck over what the collection already held.
            SaveData.Data.collection.Cards.AddRange(collection);
            SaveData.Data.deck.Cards.Clear();
            PixelBattleScene.RegisterPrefabs();
            DeckBuildingUI ui = null;
            EngineHost.Build(() =>
            {
                new GameObject("GamepadInputHandler").AddComponent<GamepadInputHandler>();
                InteractionCursor2D cursor = new GameObject("Cursor").AddComponent<InteractionCursor2D>();
                GameObject cameraObj = new GameObject("Camera");
                cameraObj.tag = "MainCamera";
                // The camera is tagged and assigned as the cursor's rayCamera before Wire runs on
                // the cursor, so the field is already filled at wiring time.
                Set(cursor, "rayCamera", cameraObj.AddComponent<Camera>());
                Wire(cursor);
                Wire(new GameObject("PixelResourcesManager").AddComponent<PixelResourcesManager>());
                MenuController menu = Wire(new GameObject("MenuController").AddComponent<MenuController>());
                // The library is parented under the MenuController. The auto-complete test relies
                // on that parenting when it finds the menu through GetComponentInParent, and the
                // menu also gets it as cardLibraryUI at the end of Build.
                GameObject library = new GameObject("CardLibraryUI");
                library.transform.SetParent(menu.transform);
                ui = library.AddComponent<DeckBuildingUI>();
                CollectionUI collectionUI = Child<CollectionUI>(ui, "Collection");
                List<PixelSelectableCard> slots = new List<PixelSelectableCard>();
                List<CardNamePanel> panels = new List<CardNamePanel>();
                // Four collection slots and four name panels are built, each slot with an Animator
                // on its animation child. The tests only touch index 0 of each list.
                for (int i = 0; i < 4; i++)
                {
                    PixelSelectableCard card = Child<PixelSelectableCard>(collectionUI, "Card" + i);
                    Child<PixelCardAnimationController>(card, "Anim").gameObject.AddComponent<Animator>();
                    slots.Add(card);
                    panels.Add(Child<CardNamePanel>(ui, "Panel" + i));
                }
                Set(collectionUI, "cardSlots", slots);
                Set(ui, "collection", collectionUI);
                Set(ui, "cardPanels", panels);
                Set(ui, "previewPanel", Wire(new GameObject("Preview").AddComponent<CardPreviewPanel>()));
                // The editor is wired only after its collection, panels and preview panel are set.
                // Its p03FacePanel is read after that wiring, and a child Animator named Face is
                // added to it.
                Wire(ui);
                Child<Animator>(Get<GameObject>(ui, "p03FacePanel").transform, "Face");
                Set(menu, "cardLibraryUI", library);
            });
            // Initialize is called after Build returns, once the whole hierarchy exists. One frame
            // is then run before any test starts clicking.
            ui.Initialize();
            EngineHost.RunFrame();
            return ui;
        }

        /// <summary>
        /// Sets the simulated 2D hit to the target's collider and runs one frame. It then taps the
        /// left mouse button and runs two more frames for the press to be handled.
        /// </summary>
        private static void Click(Component target)
        {
            Physics2D.PointerHit2D = target.GetComponent<Collider2D>();
            EngineHost.RunFrame();
            Input.TapKey(KeyCode.Mouse0);
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void SpareCopiesGoToTheDeckAndPanelsTakeTheLastOneBack()
        {
            DeckBuildingUI ui = OpenEditor(Cards(("Stoat", 3), ("Wolf", 2)));
            PixelSelectableCard stoat = Get<List<PixelSelectableCard>>(Get<CollectionUI>(ui, "collection"), "cardSlots")[0];
            PixelText count = Get<PixelText>(ui, "cardCountText");

            // Four clicks on the Stoat slot, with three Stoats owned. The fourth click has no
            // spare copy, so the deck stops at 3, reads 3/20, and the slot is faded.
            for (int i = 0; i < 4; i++)
            {
                Click(stoat);
            }
            Assert.Equal(3, SaveData.Data.deck.Cards.Count);
            Assert.Equal("3/20", count.Text);
            Assert.True(stoat.Faded);

            // The first name panel shows the Stoat stack as x3. Clicking it takes one copy back,
            // leaving 2, unfading the slot, turning the count text dark red and showing the
            // invalid notice.
            CardNamePanel panel = Get<List<CardNamePanel>>(ui, "cardPanels")[0];
            Assert.Equal("x3", Get<PixelText>(panel, "countText").Text);
            Click(panel);
            Assert.Equal(2, SaveData.Data.deck.Cards.Count);
            Assert.False(stoat.Faded);
            Assert.Equal(GameColors.Instance.darkRed, Get<UnityEngine.UI.Text>(count, "mainText").color);
            Assert.True(Get<GameObject>(ui, "invalidNotificationUI").activeSelf);

            // Waits up to 60 frames for the count text to hide itself. The assert after it checks
            // the condition directly instead of relying on the wait.
            EngineHost.RunUntil(() => !count.gameObject.activeSelf, 60);
            Assert.False(count.gameObject.activeSelf);

            // Clearing empties the saved deck and leaves the clear button inactive.
            Click(Get<GenericUIButton>(ui, "clearDeckButton"));
            Assert.Empty(SaveData.Data.deck.Cards);
            Assert.False(Get<GenericUIButton>(ui, "clearDeckButton").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AutoCompleteFillsTheDeckToTwentyAndThenSwitchesItselfOff()
        {
            // Ten Wolves and fifteen Squirrels make 25 owned cards, five more than the 20 the deck
            // is filled to.
            DeckBuildingUI ui = OpenEditor(Cards(("Wolf", 10), ("Squirrel", 15)));
            GenericUIButton autoComplete = Get<GenericUIButton>(ui, "autoCompleteButton");

            Click(autoComplete);
            // The wait ends once the cursor's interaction is no longer disabled, with a limit of
            // 600 frames.
            EngineHost.RunUntil(() => !InteractionCursor.Instance.InteractionDisabled, 600);

            Assert.Equal(20, SaveData.Data.deck.Cards.Count);
            Assert.Equal("20/20", Get<PixelText>(ui, "cardCountText").Text);
            // With 20 cards in, the auto-complete button is disabled and the parent MenuController
            // is enabled again.
            Assert.False(autoComplete.Enabled);
            Assert.True(ui.GetComponentInParent<MenuController>().enabled);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AutoCompleteAddsSacrificesAndBoneSourcesBeforeMoreCostlyCards()
        {
            // Called with an empty starting deck, so the whole result comes from the offered
            // collection.
            List<CardInfo> deck = AutoDeckBuilder.CompleteDeck(new List<CardInfo>(), Cards(("Wolf", 10), ("Squirrel", 15)));

            Assert.Equal(20, deck.Count);
            // The best card first; from then on every shortfall of blood or bones is met with a
            // source before another costly card, until the sources run out.
            Assert.Equal("Wolf", deck[0].name);
            // All 15 Squirrels are used, in positions 1 to 15 right after the first Wolf. The
            // remaining four of the 20 places are therefore Wolves, the only other card offered.
            Assert.Equal(15, deck.FindAll(x => x.name == "Squirrel").Count);
            Assert.Equal(Cards(("Squirrel", 15)).ConvertAll(x => x.name), deck.GetRange(1, 15).ConvertAll(x => x.name));
        }

        [Fact]
        public void AutoCompleteUsesAtMostTwoGemColours()
        {
            // Three mages, each with a matching Mox, plus five Stoats: 6+3+6+3+6+3+5 = 32 cards.
            List<CardInfo> collection = Cards(("JuniorSage", 6), ("MoxEmerald", 3), ("OrangeMage", 6), ("MoxRuby", 3), ("BlueMage", 6), ("MoxSapphire", 3), ("Stoat", 5));

            List<CardInfo> deck = AutoDeckBuilder.CompleteDeck(new List<CardInfo>(), collection);

            HashSet<GemType> colours = new HashSet<GemType>();
            // Collects every gem of every chosen card's GemsCost into a set, whose size must come
            // out as one or two.
            deck.ForEach(x => x.GemsCost.ForEach(g => colours.Add(g)));
            Assert.Equal(20, deck.Count);
            Assert.InRange(colours.Count, 1, 2);
            // The collection still holds 32 cards afterwards, so CompleteDeck picks from it
            // without removing entries.
            Assert.Equal(32, collection.Count);
        }

        [Fact]
        public void AutoCompleteReturnsWhatItHasWhenTheCollectionRunsOut()
        {
            // Two Stoats already in the deck plus three Squirrels offered make five, short of 20.
            // The builder returns those five rather than failing.
            List<CardInfo> deck = AutoDeckBuilder.CompleteDeck(Cards(("Stoat", 2)), Cards(("Squirrel", 3)));

            Assert.Equal(5, deck.Count);
        }
    }
}
