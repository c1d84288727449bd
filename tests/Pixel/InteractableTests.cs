/*
 * Builds the well, tentacle and photo-spot interactables into PixelWorldScene scenes and drives
 * them through use, clicks and elapsed time. Each test then checks messages, sprites, saved state
 * and the card collection. MakeCardGift builds a SingleCardGainUI together with a GainSingleCards
 * object offering one named card. The well and the tentacles are handed that gift object, and the
 * tests find the UI again with FindObjectOfType. The second tentacle test ends by reloading the
 * lake to check what the saved state restores.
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
    /// The well's bucket, the tentacles' gift and the photo spots.
    /// </summary>
    public class InteractableTests : EngineTest
    {
        /// <summary>
        /// The gain UI gets an exit button, a card slot and a preview panel, and is wired before
        /// the gift is made. The gift itself is returned unwired, holding a one-card list.
        /// </summary>
        private static GainSingleCards MakeCardGift(string card)
        {
            SingleCardGainUI ui = new GameObject("SingleCardGainUI").AddComponent<SingleCardGainUI>();
            PixelWorldScene.MakeExitButton(ui);
            Set(ui, "selectableCard", PixelWorldScene.MakeSelectableCard(ui, "Card"));
            Set(ui, "previewPanel", Wire(new GameObject("Preview").AddComponent<CardPreviewPanel>()));
            Wire(ui);
            GainSingleCards gain = new GameObject("Gift").AddComponent<GainSingleCards>();
            Set(gain, "cards", new List<CardInfo> { CardLoader.GetCardByName(card) });
            return gain;
        }

        [Fact]
        public void WellRaisesAnEpitaphPieceThenCardsThenOnlyItsBucket()
        {
            WellVolume well = null;
            SingleCardGainUI cardUi = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                GainSingleCards gift = MakeCardGift("Revenant");
                cardUi = Object.FindObjectOfType<SingleCardGainUI>();
                well = PixelWorldScene.MakeVolume<WellVolume>("Well", w =>
                {
                    ObjectSaveState state = w.gameObject.AddComponent<ObjectSaveState>();
                    Set(w, "saveState", state);
                    GainEpitaphPiece piece = w.gameObject.AddComponent<GainEpitaphPiece>();
                    EpitaphPieceData data = ScriptableObject.CreateInstance<EpitaphPieceData>();
                    // Piece index 5 is the entry of undeadTemple.epitaphPieces checked below. Its
                    // first description line surfaces as the message It reads: "Deep".
                    data.index = 5;
                    data.descriptionLine1 = "Deep";
                    Set(piece, "piece", data);
                    Set(w, "gainEpitaphPiece", piece);
                    Set(w, "gainCards", gift);
                    // One line per bucket pull: the glint with the epitaph piece, then the cards,
                    // then water for every pull after that.
                    Set(w, "bucketUpLines", new List<string> { "Something glints.", "Cards in the bucket.", "Only water." });
                });
            });
            EngineHost.RunFrame();
            SpriteRenderer bucket = Get<SpriteRenderer>(well, "wellRenderer");

            // The first use plays the glint line and the epitaph text, marks piece 5 found and
            // leaves the bucket up.
            scene.Use(well);
            scene.RunUntil(() => !well.PlayingMessage);
            Assert.Equal(new List<string> { "Something glints.", "It reads: \"Deep\"" }, scene.Messages);
            Assert.True(SaveData.Data.undeadTemple.epitaphPieces[5].found);
            Assert.Equal(Get<Sprite>(well, "bucketUpSprite"), bucket.sprite);

            // Clicking the well's button lowers the bucket. The next click raises it with the gift
            // and opens the card UI offering Revenant, which Backspace closes.
            PixelWorldScene.Click(Get<CollisionVolumeButton>(well, "button"));
            Assert.Equal(Get<Sprite>(well, "bucketDownSprite"), bucket.sprite);
            PixelWorldScene.Click(Get<CollisionVolumeButton>(well, "button"));
            scene.RunUntil(() => cardUi.Active);
            Assert.Equal("Revenant", Get<PixelSelectableCard>(cardUi, "selectableCard").Info.name);
            Input.TapKey(KeyCode.Backspace);
            scene.RunUntil(() => !cardUi.Active && scene.Player.enabled);

            // Four more pulls each play a message, the last being the water line. The saved intVal
            // ends at 3 and the collection holds only the one Revenant, so the card is not given
            // twice.
            for (int i = 0; i < 4; i++)
            {
                PixelWorldScene.Click(Get<CollisionVolumeButton>(well, "button"));
                scene.RunUntil(() => !well.PlayingMessage);
            }
            Assert.Equal("Only water.", scene.Messages[scene.Messages.Count - 1]);
            Assert.Equal(3, well.GetComponent<ObjectSaveState>().State.intVal);
            Assert.Single(SaveData.Data.collection.Cards);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Rows: outside the wizard temple the tentacle emerges; inside it, it emerges in BathRoom
        /// but not in Hall.
        /// </summary>
        [Theory]
        [InlineData(false, "", true)]
        [InlineData(true, "Hall", false)]
        [InlineData(true, "BathRoom", true)]
        public void TentacleEmergesAfterTenSecondsInItsRoom(bool wizardTemple, string room, bool emerges)
        {
            SaveData.Data.wizardTemple.roomId = room;
            TentacleInteractable tentacle = null;
            PixelWorldScene.Load(extras: s =>
            {
                tentacle = new GameObject("Tentacle").AddComponent<TentacleInteractable>();
                tentacle.gameObject.AddComponent<BoxCollider2D>();
                tentacle.gameObject.AddComponent<ObjectSaveState>();
                Set(tentacle, "isWizardTemple", wizardTemple);
                Wire(tentacle);
            });
            // Nothing has emerged at 9.9 seconds. By 10.1 seconds the expected tentacles are
            // enabled with their animation object active.
            EngineHost.RunSeconds(9.9f);
            Assert.False(tentacle.Enabled);

            EngineHost.RunSeconds(0.2f);

            Assert.Equal(emerges, tentacle.Enabled);
            Assert.Equal(emerges, Get<Animation>(tentacle, "tentacleAnim").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SecondTentacleClickedGivesACardAndEachStaysSubmerged()
        {
            TentacleInteractable first = null, second = null;
            GainSingleCards gift = null;
            System.Action<PixelWorldScene> build = s =>
            {
                gift = MakeCardGift("Amalgam");
                // The gift starts inactive and is shared by both tentacles. Each tentacle has its
                // own saveId, 0 or 1, and emerges after 0.1 seconds.
                gift.gameObject.SetActive(false);
                for (int i = 0; i < 2; i++)
                {
                    TentacleInteractable tentacle = new GameObject("Tentacle" + i).AddComponent<TentacleInteractable>();
                    tentacle.gameObject.AddComponent<BoxCollider2D>();
                    ObjectSaveState state = tentacle.gameObject.AddComponent<ObjectSaveState>();
                    Set(state, "saveId", i);
                    Set(tentacle, "gainCards", gift);
                    Set(tentacle, "timeUntilEmerge", 0.1f);
                    Wire(tentacle);
                    if (i == 0)
                    {
                        first = tentacle;
                    }
                    else
                    {
                        second = tentacle;
                    }
                }
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Lake", build);
            EngineHost.RunSeconds(0.2f);

            // Clicking the first tentacle submerges it and leaves the gift hidden. Clicking the
            // second shows the gift within 0.8 seconds.
            PixelWorldScene.Click(first);
            Assert.Equal("tentacle_submerge", Get<Animation>(first, "tentacleAnim").LastPlayedClip);
            Assert.False(gift.gameObject.activeSelf);
            PixelWorldScene.Click(second);
            EngineHost.RunSeconds(0.8f);
            Assert.True(gift.gameObject.activeSelf);
            // Picking up the gift opens the card UI. Backspace closes it, and Amalgam becomes the
            // only card in the collection.
            PixelWorldScene.Click(Get<GenericMainInputInteractable>(second, "pickupCardsInteractable"));
            scene.RunUntil(() => Object.FindObjectOfType<SingleCardGainUI>().Active);
            Input.TapKey(KeyCode.Backspace);
            scene.RunUntil(() => SaveData.Data.collection.Cards.Count == 1 && scene.Player.enabled);

            Assert.Equal("Amalgam", SaveData.Data.collection.Cards[0].name);
            EngineHost.RunSeconds(1f);
            AssertNoEngineErrors();
            // After the lake is reloaded, the tentacle held in first is disabled both as a
            // component and as an interactable.
            SceneManager.LoadScene("GBC_Lake");
            EngineHost.RunSeconds(0.5f);
            Assert.False(first.enabled);
            Assert.False(first.Enabled);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PhotoIsTakenOnlyWithTheCamera(bool hasCamera)
        {
            // Camera ownership is set before the lake loads, and the photo object under the spot
            // starts hidden.
            SaveData.Data.natureTemple.hasCamera = hasCamera;
            TakePhotoInteractable spot = null;
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Lake", s =>
            {
                spot = PixelWorldScene.MakeVolume<TakePhotoInteractable>("PhotoSpot");
                Set(spot, "photoEvent", StoryEvent.GBCTrapperPhoto);
                Get<Transform>(spot, "photo").gameObject.SetActive(false);
            });
            EngineHost.RunFrame();
            Transform photo = Get<Transform>(spot, "photo");

            // With the camera, the photo shows within 0.15 seconds, and 2.1 seconds later the
            // trapper photo event is completed and the spot is inactive. Without it, neither
            // happens. In both cases the player ends up in control.
            scene.Use(spot);
            EngineHost.RunSeconds(0.15f);
            Assert.Equal(hasCamera, photo.gameObject.activeSelf);
            EngineHost.RunSeconds(2.1f);

            Assert.Equal(hasCamera, StoryEventsData.EventCompleted(StoryEvent.GBCTrapperPhoto));
            Assert.Equal(!hasCamera, spot.gameObject.activeSelf);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }
    }
}
