/*
 * Drives the card pack and single card reward flows through their pixel UIs and checks what
 * reaches the saved collection. Each test builds its UI in the Load callback, wiring child cards,
 * a preview panel and an exit button. It then triggers the reward component, runs frames until the
 * UI shows or closes, and reloads the save file to confirm persistence. Dealt cards enter the
 * collection only once the UI is closed.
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
    /// Card packs and single cards the world hands out.
    /// </summary>
    public class RewardTests : EngineTest
    {
        [Fact]
        public void PackDealsATempleRareTwoTempleCommonsAndOthersAndAddsThemOnClose()
        {
            // An already-owned Zombie makes the starting collection count one and lets the test
            // check that the new badge shows on every dealt card except a Zombie.
            SaveData.Data.collection.AddCard(CardLoader.GetCardByName("Zombie"));
            PackOpeningUI ui = null;
            GainCardPacks gain = null;
            List<PixelSelectableCard> cards = new List<PixelSelectableCard>();
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                ui = new GameObject("PackOpeningUI").AddComponent<PackOpeningUI>();
                PixelWorldScene.MakeExitButton(ui);
                // Five card slots match the expected deal: one rare and two commons of the pack's
                // temple, plus two cards from other temples.
                for (int i = 0; i < 5; i++)
                {
                    cards.Add(PixelWorldScene.MakeSelectableCard(ui, "Card" + i));
                }
                Set(ui, "cards", cards);
                Set(ui, "previewPanel", Wire(new GameObject("Preview").AddComponent<CardPreviewPanel>()));
                Set(ui, "openPackClip", new AnimationClip { length = 0.5f });
                List<PackOpeningUI.PackSprites> sprites = new List<PackOpeningUI.PackSprites>();
                // One sprite per temple, named after the temple plus _pack, so the shown sprite's
                // name identifies the pack's temple.
                foreach (CardTemple temple in System.Enum.GetValues(typeof(CardTemple)))
                {
                    sprites.Add(new PackOpeningUI.PackSprites { packType = temple, main = new Sprite { name = temple + "_pack" } });
                }
                Set(ui, "packSprites", sprites);
                Wire(ui);
                gain = new GameObject("GainPacks").AddComponent<GainCardPacks>();
                // A single Undead pack is queued; the message text calls it Deathly.
                Set(gain, "packTypes", new List<CardTemple> { CardTemple.Undead });
            });
            EngineHost.RunFrame();

            gain.TriggerPacksSequence();
            // The exit button becoming active marks the end of dealing.
            scene.RunUntil(() => Get<GenericUIButton>(ui, "exitButton").gameObject.activeSelf);

            Assert.Equal("You received a Deathly card pack!", scene.Messages[0]);
            Assert.Equal("Undead_pack", Get<SpriteRenderer>(ui, "mainPack").sprite.name);
            // In this layout, slot 1 holds the rare, and slots 0 and 2 hold the temple commons.
            Assert.True(cards[1].Info.metaCategories.Contains(CardMetaCategory.Rare) && cards[1].Info.temple == CardTemple.Undead);
            Assert.All(new[] { cards[0], cards[2] }, x => Assert.True(x.Info.temple == CardTemple.Undead && !x.Info.metaCategories.Contains(CardMetaCategory.Rare)));
            Assert.All(cards.GetRange(3, 2), x => Assert.True(x.Info.temple != CardTemple.Undead && !x.Info.metaCategories.Contains(CardMetaCategory.Rare)));
            Assert.All(cards, x => Assert.Equal(x.Info.name != "Zombie", Get<GameObject>(x, "newBadgeParent").activeSelf));
            // Only the Zombie is in the collection so far, and the player stays locked while the
            // UI is open.
            Assert.Single(SaveData.Data.collection.Cards);
            Assert.False(scene.Player.enabled);

            // Tapping Backspace closes the pack UI and hands control back to the player.
            Input.TapKey(KeyCode.Backspace);
            scene.RunUntil(() => scene.Player.enabled);
            EngineHost.RunFrames(3);

            // Six is the pre-owned Zombie plus the five dealt cards, and packsOpened counts the
            // one pack.
            Assert.Equal(6, SaveData.Data.collection.Cards.Count);
            Assert.Equal(1, SaveData.Data.packsOpened);
            Assert.Equal("The cards were added to your collection.", scene.Messages[scene.Messages.Count - 1]);
            // Reloading from disk shows that the additions were written to the save file, not just
            // held in memory.
            SaveManager.LoadFromFile();
            Assert.Equal(6, SaveData.Data.collection.Cards.Count);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SingleCardIsCollectedByClickingItOnlyTheFirstListedOne()
        {
            SingleCardGainUI ui = null;
            GainSingleCards gain = null;
            PixelSelectableCard card = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                ui = new GameObject("SingleCardGainUI").AddComponent<SingleCardGainUI>();
                PixelWorldScene.MakeExitButton(ui);
                card = PixelWorldScene.MakeSelectableCard(ui, "Card");
                Set(ui, "selectableCard", card);
                Set(ui, "previewPanel", Wire(new GameObject("Preview").AddComponent<CardPreviewPanel>()));
                Wire(ui);
                gain = new GameObject("GainCards").AddComponent<GainSingleCards>();
                // Two cards are listed, but only the first, Stoat, is expected to be given.
                Set(gain, "cards", new List<CardInfo> { CardLoader.GetCardByName("Stoat"), CardLoader.GetCardByName("Wolf") });
            });
            EngineHost.RunFrame();

            gain.TriggerCardsSequence();
            // This early click is not taken: the UI is still active five frames later.
            PixelWorldScene.Click(card);
            EngineHost.RunFrames(5);
            Assert.True(ui.Active);
            // After 0.6 seconds the next click collects the card and closes the UI.
            EngineHost.RunSeconds(0.6f);
            PixelWorldScene.Click(card);
            scene.RunUntil(() => scene.Player.enabled);
            EngineHost.RunFrames(3);

            Assert.Equal(new List<string> { "Stoat" }, SaveData.Data.collection.Cards.ConvertAll(x => x.name));
            // Exactly one message appears, so the second listed card never produced a sequence of
            // its own.
            Assert.Equal(new List<string> { "The card was added to your collection." }, scene.Messages);
            AssertNoEngineErrors();
            SaveManager.LoadFromFile();
            Assert.Single(SaveData.Data.collection.Cards);
            AssertNoEngineErrors();
        }
    }
}
