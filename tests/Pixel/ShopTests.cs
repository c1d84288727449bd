/*
 * Exercises the temple shop. LoadShop builds a pack-opening UI, a shop UI with four card slots and
 * a pack button that each carry a price tag, and a Nature temple shopkeeper whose slots draw from
 * fixed card lists; it then runs an optional extras callback inside the same load. The first test
 * buys cards and checks prices, currency, the card each slot offers next, and the per-slot
 * progress after a reload from disk. The second adds a trapper beside the shop and checks that the
 * trapper's saved flag decides which of the two is active.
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
    /// The temple shops and the trapper who takes over one of them.
    /// </summary>
    public class ShopTests : EngineTest
    {
        /// <summary>
        /// These fields are assigned in LoadShop's callback and read by the tests once loading
        /// returns.
        /// </summary>
        private ShopNPC shop;

        private ShopUI ui;

        private List<PixelSelectableCard> cards;

        private static List<CardInfo> Cards(params string[] names)
        {
            // Each name is looked up through CardLoader in order, so list positions follow the
            // slot inventory order.
            return new List<string>(names).ConvertAll(CardLoader.GetCardByName);
        }

        private PixelWorldScene LoadShop(System.Action<PixelWorldScene> extras = null)
        {
            return PixelWorldScene.Load("GBC_Shop", s =>
            {
                PackOpeningUI packs = new GameObject("PackOpeningUI").AddComponent<PackOpeningUI>();
                PixelWorldScene.MakeExitButton(packs);
                List<PackOpeningUI.PackSprites> sprites = new List<PackOpeningUI.PackSprites>();
                foreach (CardTemple temple in System.Enum.GetValues(typeof(CardTemple)))
                {
                    sprites.Add(new PackOpeningUI.PackSprites { packType = temple, main = new Sprite { name = temple + "_pack" } });
                }
                Set(packs, "packSprites", sprites);
                Wire(packs);
                ui = new GameObject("ShopUI").AddComponent<ShopUI>();
                PixelWorldScene.MakeExitButton(ui);
                cards = new List<PixelSelectableCard>();
                for (int i = 0; i < 4; i++)
                {
                    PixelSelectableCard card = PixelWorldScene.MakeSelectableCard(ui, "Card" + i);
                    // Each card slot gets a child price tag, which Price finds later.
                    Child<ShopUIPricetag>(card, "Price");
                    cards.Add(card);
                }
                GenericUIButton pack = Child<GenericUIButton>(ui, "Pack");
                Child<ShopUIPricetag>(pack, "Price");
                Set(ui, "pack", pack);
                Set(ui, "cards", cards);
                Set(ui, "previewPanel", Wire(new GameObject("Preview").AddComponent<CardPreviewPanel>()));
                Wire(ui);
                // The main panel starts hidden, so the shop UI is closed until the shopkeeper is
                // used.
                Get<GameObject>(ui, "mainPanel").SetActive(false);
                shop = PixelWorldScene.MakeVolume<ShopNPC>("Shopkeep", x =>
                {
                    Set(x, "shopUI", ui);
                    Set(x, "temple", CardTemple.Nature);
                    // Each slot lists its first offer followed by what it offers after a purchase,
                    // as the Rabbit and Bloodhound checks below show.
                    Set(x, "card1Inventory", Cards("Stoat_Talking", "Bloodhound"));
                    Set(x, "card2Inventory", Cards("Squirrel", "Rabbit"));
                    Set(x, "card3Inventory", Cards("Stoat"));
                    Set(x, "card4Inventory", Cards("Wolf"));
                });
                // Extras run after shop is assigned, so callbacks can reference it.
                extras?.Invoke(s);
            });
        }

        private static int Price(Component card)
        {
            // GetComponentInChildren also searches the card's own object, so the first tag found
            // is the one returned.
            return card.GetComponentInChildren<ShopUIPricetag>().Price;
        }

        [Fact]
        public void ShopSellsItsFourSlotsAtTheirPricesCyclesThemAndSavesOnClose()
        {
            // Ten coins cover the 1-coin slot and then the 8-coin slot, which leaves 1 coin, too
            // few for a 2-coin slot.
            SaveData.Data.currency = 10;
            PixelWorldScene scene = LoadShop();
            EngineHost.RunFrame();

            scene.Use(shop);
            scene.RunUntil(() => ui.Active);
            // The starting prices of the four slots are 8, 1, 2 and 2, and the pack costs 5.
            Assert.Equal(new[] { 8, 1, 2, 2 }, cards.ConvertAll(x => Price(x)).ToArray());
            Assert.Equal(5, Price(Get<GenericUIButton>(ui, "pack")));
            Assert.Equal("Nature_pack", Get<GenericUIButton>(ui, "pack").GetComponent<SpriteRenderer>().sprite.name);

            PixelWorldScene.Click(cards[1]);
            scene.RunUntil(() => cards[1].Info.name == "Rabbit");
            // Buying the Squirrel: 10 − 1 = 9.
            Assert.Equal(9, SaveData.Data.currency);
            PixelWorldScene.Click(cards[0]);
            scene.RunUntil(() => cards[0].Info.name == "Bloodhound");
            // Buying Stoat_Talking: 9 − 8 = 1. The slot then offers Bloodhound at 4.
            Assert.Equal(1, SaveData.Data.currency);
            Assert.Equal(4, Price(cards[0]));
            PixelWorldScene.Click(cards[2]);
            // With 1 coin the 2-coin Stoat cannot be bought, so the currency and collection stay
            // unchanged.
            EngineHost.RunFrames(5);
            Assert.Equal(1, SaveData.Data.currency);
            Assert.Equal(new List<string> { "Squirrel", "Stoat_Talking" }, SaveData.Data.collection.Cards.ConvertAll(x => x.name));

            Input.TapKey(KeyCode.Backspace);
            scene.RunUntil(() => scene.Player.enabled);
            SaveManager.LoadFromFile();
            Assert.Equal(1, SaveData.Data.currency);
            // Slots 1 and 2 each advanced once; slot 3 was never bought and stays at 0.
            Assert.Equal(1, SaveData.Data.natureTemple.shopState.card1Progress);
            Assert.Equal(1, SaveData.Data.natureTemple.shopState.card2Progress);
            Assert.Equal(0, SaveData.Data.natureTemple.shopState.card3Progress);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TrapperTakesTheShopsPlaceAfterHisPhotoUntilBeaten()
        {
            // The trapper photo event is completed before loading, so the trapper replaces the
            // shopkeeper from the start.
            StoryEventsData.SetEventCompleted(StoryEvent.GBCTrapperPhoto);
            TrapperBattleNPC trapper = null;
            TrapperTraderNPC both = null;
            System.Action<PixelWorldScene> build = s =>
            {
                trapper = PixelWorldScene.MakeVolume<TrapperBattleNPC>("Trapper", x =>
                {
                    ObjectSaveState state = x.gameObject.AddComponent<ObjectSaveState>();
                    Set(state, "saveId", 9);
                });
                both = new GameObject("TrapperTrader").AddComponent<TrapperTraderNPC>();
                Set(both, "battleVolume", trapper);
                // shop is already assigned here because LoadShop sets it before invoking extras.
                Set(both, "shopVolume", shop);
                Set(both, "defeatedShopkeepDialogueId", "TraderDefeated");
            };
            PixelWorldScene scene = LoadShop(build);
            EngineHost.RunFrame();
            Assert.True(trapper.gameObject.activeSelf);
            Assert.False(shop.gameObject.activeSelf);

            // Once the trapper's saved bool is true, one frame later the shopkeeper is back and
            // uses the defeated dialogue id.
            trapper.GetComponent<ObjectSaveState>().State.boolVal = true;
            EngineHost.RunFrame();
            Assert.False(trapper.gameObject.activeSelf);
            Assert.True(shop.gameObject.activeSelf);
            Assert.Equal("TraderDefeated", Get<string>(shop, "dialogueId"));
            AssertNoEngineErrors();
        }
    }
}
