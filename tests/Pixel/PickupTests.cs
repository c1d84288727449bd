/*
 * Checks overworld pickups: a chest holding an epitaph piece, a one-time object and a starter card
 * pile. Each test uses the volume and waits for its message or a set time. It then reads what the
 * pickup left behind, reloading from file or by scene where the state has to last.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// Chests, objects to pick up and card piles in the overworld.
    /// </summary>
    public class PickupTests : EngineTest
    {
        /// <summary>
        /// The open sprite shows as soon as the chest is used. The two description lines are joined
        /// by a space, so "Here lies" and "a friend" read as "Here lies a friend". Piece 2 is found
        /// after loading from file, and after a reload the chest is open with its collider off.
        /// </summary>
        [Fact]
        public void ChestOpensShowsItsEpitaphLineAndKeepsThePieceFoundAndItselfOpen()
        {
            ContainerVolume chest = null;
            EpitaphPieceData piece = ScriptableObject.CreateInstance<EpitaphPieceData>();
            piece.index = 2;
            piece.descriptionLine1 = "Here lies";
            piece.descriptionLine2 = "a friend";
            System.Action<PixelWorldScene> build = s =>
            {
                chest = PixelWorldScene.MakeVolume<ContainerVolume>("Chest", c =>
                {
                    c.gameObject.AddComponent<ObjectSaveState>();
                    Set(c, "saveState", c.GetComponent<ObjectSaveState>());
                    GainEpitaphPiece gain = c.gameObject.AddComponent<GainEpitaphPiece>();
                    Set(gain, "piece", piece);
                });
                Set(chest, "textLines", new List<string> { "You found a stone." });
                // pickupEvent is wired to GainPiece, which is where the found piece checked below
                // comes from.
                Get<EventTrigger.TriggerEvent>(chest, "pickupEvent").AddListener(x => chest.GetComponent<GainEpitaphPiece>().GainPiece());
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Crypt", build);
            EngineHost.RunFrame();
            Assert.False(chest.Open);

            scene.Use(chest);
            Assert.Equal(Get<Sprite>(chest, "openSprite"), Get<SpriteRenderer>(chest, "containerRenderer").sprite);
            scene.RunUntil(() => !chest.PlayingMessage);

            Assert.Equal(new List<string> { "You found a stone.", "It reads: \"Here lies a friend\"" }, scene.Messages);
            SaveManager.LoadFromFile();
            Assert.True(SaveData.Data.undeadTemple.epitaphPieces[2].found);
            SceneManager.LoadScene("GBC_Crypt");
            EngineHost.RunFrame();
            Assert.True(chest.Open);
            Assert.False(chest.GetComponent<Collider2D>().enabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The object hides at once on use, and pickupEvent fires once. GBCBoneFound is in the save
        /// file, and the object is still hidden after reloading GBC_Field.
        /// </summary>
        [Fact]
        public void PickedUpObjectIsGoneForGoodAndItsStoryEventSaved()
        {
            PickupObjectVolume pickup = null;
            int picked = 0;
            System.Action<PixelWorldScene> build = s =>
            {
                pickup = PixelWorldScene.MakeVolume<PickupObjectVolume>("Bone", p =>
                {
                    ObjectSaveState state = p.gameObject.AddComponent<ObjectSaveState>();
                    Set(state, "initialValue", true);
                    Set(p, "saveState", state);
                    Set(p, "unlockStoryEvent", true);
                    Set(p, "storyEventToUnlock", StoryEvent.GBCBoneFound);
                });
                Set(pickup, "textLines", new List<string> { "A femur." });
                Get<EventTrigger.TriggerEvent>(pickup, "pickupEvent").AddListener(x => picked++);
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Field", build);
            EngineHost.RunFrame();
            GameObject bone = Get<GameObject>(pickup, "pickupObject");
            Assert.True(bone.activeSelf);

            scene.Use(pickup);
            Assert.False(bone.activeSelf);
            scene.RunUntil(() => !pickup.PlayingMessage);

            Assert.Equal(1, picked);
            SaveManager.LoadFromFile();
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.GBCBoneFound));
            SceneManager.LoadScene("GBC_Field");
            EngineHost.RunFrame();
            Assert.False(Get<GameObject>(pickup, "pickupObject").activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Choice 0 takes the Undead starter pile: 20 cards, of which 7 Skeleton, 5 Gravedigger and
        /// 2 FrankNStein are checked, 14 of the 20. The pile is then marked picked up and its
        /// collider turns off. Choice 1 leaves the collection empty and the collider on.
        /// </summary>
        [Theory]
        [InlineData(0, 20)]
        [InlineData(1, 0)]
        public void StarterPileGivesItsTwentyCardsOnlyWhenTaken(int choice, int collected)
        {
            PickupCardPileVolume pile = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                pile = PixelWorldScene.MakeVolume<PickupCardPileVolume>("Pile", p =>
                {
                    // The pile object is given a collider and an animator before it is assigned.
                    GameObject pileObject = new GameObject("PileObject");
                    pileObject.AddComponent<BoxCollider2D>();
                    pileObject.AddComponent<Animator>();
                    Set(p, "pileObject", pileObject);
                });
                Set(pile, "textLines", new List<string> { "A pile of cards." });
                Set(pile, "isStarterDeck", true);
                Set(pile, "starterDeckType", CardTemple.Undead);
            });
            EngineHost.RunFrame();

            scene.Use(pile);
            scene.RunUntil(() => Get<GameObject>(scene.TextBox, "promptParent").activeSelf);
            PixelWorldScene.Click(Get<GenericUIButton>(scene.TextBox, choice == 0 ? "choice1Button" : "choice2Button"));
            // 1.5 seconds pass after the choice before the collection is read.
            scene.RunSeconds(1.5f);

            List<CardInfo> cards = SaveData.Data.collection.Cards;
            Assert.Equal(collected, cards.Count);
            Assert.Equal(choice == 0, pile.CardsPickedUp);
            if (choice == 0)
            {
                Assert.Equal(7, cards.FindAll(x => x.name == "Skeleton").Count);
                Assert.Equal(5, cards.FindAll(x => x.name == "Gravedigger").Count);
                Assert.Equal(2, cards.FindAll(x => x.name == "FrankNStein").Count);
                Assert.Contains("The cards were added to your collection.", scene.Messages);
            }
            // The collider stays enabled only when the pile was refused.
            Assert.Equal(choice != 0, pile.GetComponent<Collider2D>().enabled);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }
    }
}
