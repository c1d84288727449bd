/*
 * Builds the crypt's epitaph puzzle by hand and plays it through clicks. LoadCrypt makes three
 * pieces, each with a panel and a slot, plus two graves that open the shared TombstoneUI. It
 * stores them in the ui, graves, slots and pieces fields, which the test and Place read by index.
 * Place clicks a slot, then a piece, then the slot again, with short waits so the UI's transitions
 * finish. The test puts a piece on the wrong grave, checks how it shows on both graves and takes
 * it back. It then fills grave 0 and checks both graves become passable.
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
    /// The undead temple's epitaph puzzle: pieces placed on graves, graves that sink once every
    /// piece lies on its own grave.
    /// </summary>
    public class TombstoneTests : EngineTest
    {
        private TombstoneUI ui;

        private List<TombstoneVolume> graves = new List<TombstoneVolume>();

        private List<EpitaphSlot> slots = new List<EpitaphSlot>();

        private List<EpitaphPiece> pieces = new List<EpitaphPiece>();

        /// <summary>
        /// Two graves; pieces 0 to 2 (Top, Middle, Bottom) belong on grave 0.
        /// </summary>
        private PixelWorldScene LoadCrypt()
        {
            // The piece data is made before the scene loads, and each piece is marked found in the
            // undead temple save so it can be placed.
            List<EpitaphPieceData> datas = new List<EpitaphPieceData>();
            for (int i = 0; i < 3; i++)
            {
                EpitaphPieceData data = ScriptableObject.CreateInstance<EpitaphPieceData>();
                data.index = i;
                // Index 0, 1 and 2 become the Top, Middle and Bottom types.
                data.pieceType = (TombstoneUI.EpitaphPieceType)i;
                data.descriptionLine1 = "Line " + i;
                datas.Add(data);
                SaveData.Data.undeadTemple.epitaphPieces[i].found = true;
            }
            return PixelWorldScene.Load("GBC_Crypt", s =>
            {
                slots.Clear();
                pieces.Clear();
                graves.Clear();
                ui = new GameObject("TombstoneUI").AddComponent<TombstoneUI>();
                PixelWorldScene.MakeExitButton(ui);
                List<EpitaphPiecePanel> panels = new List<EpitaphPiecePanel>();
                GamepadGridControl grid = Child<GamepadGridControl>(ui, "Grid", 1);
                List<GamepadGridControl.Row> rows = new List<GamepadGridControl.Row>();
                // The grid holds this same list object, so the rows added in the loop below reach
                // it.
                Set(grid, "rows", rows);
                for (int i = 0; i < 3; i++)
                {
                    EpitaphSlot slot = Child<EpitaphSlot>(ui, "Slot" + i, 1);
                    // Slots sit on y 1 and their panels on y -1, both at x equal to the index.
                    slot.transform.position = new Vector3(i, 1f);
                    Set(slot, "tombstoneUI", ui);
                    Wire(slot);
                    slots.Add(slot);
                    // Each grid row starts with its slot; the pieces of the chosen type follow.
                    rows.Add(new GamepadGridControl.Row(slot));
                    EpitaphPiecePanel panel = new GameObject("Panel" + i).AddComponent<EpitaphPiecePanel>();
                    panel.transform.SetParent(ui.transform);
                    panel.transform.position = new Vector3(i, -1f);
                    EpitaphPiece piece = Child<EpitaphPiece>(panel, "Piece" + i, 1);
                    Set(piece, "data", datas[i]);
                    Set(piece, "tombstoneUI", ui);
                    Set(piece, "startingPanel", panel);
                    Set(piece, "pixelText", new List<PixelText> { Child<PixelText>(piece, "Text", 2) });
                    Wire(piece);
                    Set(panel, "piece", piece);
                    panels.Add(panel);
                    pieces.Add(piece);
                }
                for (int t = 0; t < 2; t++)
                {
                    // Per-iteration copy so each grave keeps its own tombIndex, 0 or 1.
                    int index = t;
                    graves.Add(PixelWorldScene.MakeVolume<TombstoneVolume>("Grave" + t, x =>
                    {
                        Set(x, "tombstoneUI", ui);
                        Set(x, "tombIndex", index);
                        // Both graves share the one list of piece data.
                        Set(x, "pieceDatas", datas);
                        SpriteRenderer baseRenderer = Child<SpriteRenderer>(x, "Base");
                        baseRenderer.gameObject.AddComponent<SetOverworldSortOrder>();
                        baseRenderer.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
                        Set(x, "baseRenderer", baseRenderer);
                        AnimatingSprite sink = Child<AnimatingSprite>(x, "Sink");
                        // A two-frame, non-looping sink animation, disabled until the graves sink.
                        sink.frames = new List<Sprite> { new Sprite(), new Sprite() };
                        Set(sink, "loop", false);
                        sink.enabled = false;
                        Set(x, "sinkAnimation", sink);
                    }));
                }
                Set(ui, "pieceSlots", slots);
                Set(ui, "piecePanels", panels);
                Set(ui, "tombstones", graves);
                Set(ui, "gamepadGrid", grid);
                Wire(ui);
                // The panel starts hidden; using a grave opens the UI.
                Get<GameObject>(ui, "mainPanel").SetActive(false);
            });
        }

        /// <summary>
        /// Clicks slot, piece, slot again; the 0.2 s and 0.3 s waits let each click's transition
        /// end before the next step.
        /// </summary>
        private void Place(int piece, int slot)
        {
            PixelWorldScene.Click(slots[slot]);
            EngineHost.RunSeconds(0.2f);
            PixelWorldScene.Click(pieces[piece]);
            PixelWorldScene.Click(slots[slot]);
            EngineHost.RunSeconds(0.3f);
        }

        [Fact]
        public void PiecesOnTheirGraveSinkTheTombstonesAndAPieceOnAnotherGraveIsFadedThere()
        {
            PixelWorldScene scene = LoadCrypt();
            EngineHost.RunFrame();

            // Grave 1 is the wrong grave for piece 0, yet the save records it placed there with
            // tombstoneIndex 1.
            scene.Use(graves[1]);
            Place(0, 0);
            Assert.True(SaveData.Data.undeadTemple.epitaphPieces[0].placed);
            Assert.Equal(1, SaveData.Data.undeadTemple.epitaphPieces[0].tombstoneIndex);
            // Backspace closes the UI; grave 1 then shows the piece in its first epitaph renderer.
            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunSeconds(0.5f);
            Assert.True(Get<SpriteRenderer[]>(graves[1], "epitaphPieces")[0].enabled);

            scene.Use(graves[0]);
            // Seen from grave 0, the piece is marked as placed in the other tomb and shown faded.
            Assert.True(pieces[0].PlacedInOtherTomb);
            Assert.True(Get<GameObject>(pieces[0], "fadeOverlay").activeSelf);
            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunSeconds(0.5f);
            scene.Use(graves[1]);
            // Clicking slot 0 on grave 1 again takes the piece back, clearing placed.
            PixelWorldScene.Click(slots[0]);
            EngineHost.RunSeconds(0.3f);
            Assert.False(SaveData.Data.undeadTemple.epitaphPieces[0].placed);
            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunSeconds(0.5f);

            scene.Use(graves[0]);
            Place(0, 0);
            Place(1, 1);
            Place(2, 2);
            // Once all three pieces lie on grave 0, the wait ends when the UI has closed, the
            // player can move and grave 0's collider is off.
            scene.RunUntil(() => !ui.Active && scene.Player.enabled && !graves[0].GetComponent<Collider2D>().enabled, 600);
            EngineHost.RunSeconds(0.5f);

            // Grave 1 opens as well, though it holds no piece by now, and grave 0 shows its
            // passable sprite.
            Assert.All(graves, x => Assert.False(Get<Collider2D>(x, "blockingCollider").enabled));
            Assert.Equal(Get<Sprite>(graves[0], "passableSprite"), Get<SpriteRenderer>(graves[0], "baseRenderer").sprite);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }
    }
}
