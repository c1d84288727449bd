/*
 * Drives the tech temple's conduit puzzle entirely through clicks. LoadTemple builds the panel UI
 * with two puzzles, two linked panel volumes with separate save states, and a bridge tied to one
 * panel, and keeps them in fields. Place moves a card into a slot with two clicks and lets the
 * move settle. The test first tries two layouts that fall short, then one that reaches the goal.
 * It then reloads the save and the scene to check that the solved panel and the powered bridge
 * persist.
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
    /// The tech temple's conduit panels and the devices they power.
    /// </summary>
    public class ConduitPanelTests : EngineTest
    {
        /// <summary>
        /// These fields are filled inside the LoadTemple callback and read by the test once the
        /// scene has loaded.
        /// </summary>
        private ConduitPanelUI ui;

        private ConduitPanelPuzzle puzzle;

        private TempleConduitPanelVolume panel;

        private PoweredBridge bridge;

        /// <summary>
        /// A panel pair sharing group 0 (two puzzles), the first puzzle with four slots worth 1
        /// each, two conduits of 1 and a breaker, needing 3; a bridge powered by the panel.
        /// </summary>
        private PixelWorldScene LoadTemple()
        {
            return PixelWorldScene.Load("GBC_Temple_Tech", s =>
            {
                ui = new GameObject("ConduitPanelUI").AddComponent<ConduitPanelUI>();
                PixelWorldScene.MakeExitButton(ui);
                List<ConduitPanelPuzzle> puzzles = new List<ConduitPanelPuzzle>();
                for (int p = 0; p < 2; p++)
                {
                    ConduitPanelPuzzle made = new GameObject("Puzzle" + p).AddComponent<ConduitPanelPuzzle>();
                    made.transform.SetParent(ui.transform);
                    GamepadGridControl grid = made.gameObject.AddComponent<GamepadGridControl>();
                    Set(grid, "rows", new List<GamepadGridControl.Row> { new GamepadGridControl.Row(), new GamepadGridControl.Row() });
                    List<ConduitPanelUISlot> slots = new List<ConduitPanelUISlot>();
                    for (int i = 0; i < 4; i++)
                    {
                        ConduitPanelUISlot slot = Child<ConduitPanelUISlot>(made, "Slot" + i, 1);
                        // Slots sit at x = 0 to 3 on one row, so their neighbours are the slots at
                        // x ± 1.
                        slot.transform.localPosition = new Vector3(i, 0f);
                        Set(slot, "basePowerValue", 1);
                        Set(slot, "conduitUI", ui);
                        Wire(slot);
                        Get<GameObject>(slot, "pixelBorder").AddComponent<SpriteRenderer>();
                        slots.Add(slot);
                    }
                    List<ConduitPanelUICard> cards = new List<ConduitPanelUICard>();
                    for (int i = 0; i < 3; i++)
                    {
                        ConduitPanelUICard card = Child<ConduitPanelUICard>(made, "Card" + i, 1);
                        card.transform.localPosition = new Vector3(i, -1f);
                        Set(card, "powerValue", 1);
                        // Only the third card, index 2, is the breaker.
                        Set(card, "isBreaker", i == 2);
                        Set(card, "conduitUI", ui);
                        Wire(card);
                        cards.Add(card);
                    }
                    Set(made, "slots", slots);
                    Set(made, "cards", cards);
                    Set(made, "goalPower", 3);
                    Wire(made);
                    puzzles.Add(made);
                }
                puzzle = puzzles[0];
                Set(ui, "puzzles", puzzles);
                Wire(ui);
                // The main panel starts hidden; using PanelA is what opens the UI.
                Get<GameObject>(ui, "mainPanel").SetActive(false);
                TempleConduitPanelVolume other = PixelWorldScene.MakeVolume<TempleConduitPanelVolume>("PanelB", x =>
                {
                    ObjectSaveState state = x.gameObject.AddComponent<ObjectSaveState>();
                    // PanelB is given save id 1 while PanelA keeps its default, so the two panels
                    // do not share a save slot.
                    Set(state, "saveId", 1);
                    Set(state, "initialIntValue", -1);
                    Set(x, "saveState", state);
                    Set(x, "conduitUI", ui);
                });
                panel = PixelWorldScene.MakeVolume<TempleConduitPanelVolume>("PanelA", x =>
                {
                    ObjectSaveState state = x.gameObject.AddComponent<ObjectSaveState>();
                    Set(state, "initialIntValue", -1);
                    Set(x, "saveState", state);
                    Set(x, "conduitUI", ui);
                    Set(x, "counterpartPanel", other);
                });
                // The counterpart link is completed both ways only once PanelA exists.
                Set(other, "counterpartPanel", panel);
                bridge = new GameObject("Bridge").AddComponent<PoweredBridge>();
                // The bridge listens to PanelA alone.
                Set(bridge, "conduitPanels", new List<TempleConduitPanelVolume> { panel });
                Wire(bridge);
            });
        }

        /// <summary>
        /// Selects the card, then the target slot, and waits 0.2 s for the move to finish.
        /// </summary>
        private static void Place(ConduitPanelUICard card, ConduitPanelUISlot slot)
        {
            PixelWorldScene.Click(card);
            PixelWorldScene.Click(slot);
            EngineHost.RunSeconds(0.2f);
        }

        [Fact]
        public void ConduitsBothSidesPowerTheEmptySlotAndEnoughPowerSolvesThePanelAndTheBridge()
        {
            PixelWorldScene scene = LoadTemple();
            EngineHost.RunFrame();
            List<ConduitPanelUISlot> slots = Get<List<ConduitPanelUISlot>>(puzzle, "slots");
            List<ConduitPanelUICard> cards = Get<List<ConduitPanelUICard>>(puzzle, "cards");

            scene.Use(panel);
            Assert.True(ui.Active);
            Assert.Same(puzzle, ui.Puzzle);
            // A conduit in slot 0 and the breaker in slot 1 do not reach the goal of 3, so solving
            // fails.
            Place(cards[0], slots[0]);
            Place(cards[2], slots[1]);
            PixelWorldScene.Click(Get<GenericUIButton>(puzzle, "solveButton"));
            EngineHost.RunSeconds(1f);
            Assert.False(puzzle.Solved);
            Place(cards[1], slots[3]);
            // The breaker cuts slot 2 off from the conduit on its left: only its own 1 counts.
            Assert.False(slots[2].Powered);
            PixelWorldScene.Click(Get<GenericUIButton>(puzzle, "solveButton"));
            EngineHost.RunSeconds(2f);
            Assert.False(puzzle.Solved);

            // Clicking the filled slots 1 and 3 frees their cards for the next placements.
            PixelWorldScene.Click(slots[1]);
            PixelWorldScene.Click(slots[3]);
            EngineHost.RunSeconds(0.3f);
            // Slot 1 is now empty between conduits in slots 0 and 2. Its value is 3, its own 1
            // plus 1 from each side, which meets goalPower 3.
            Place(cards[1], slots[2]);
            Place(cards[2], slots[3]);
            Assert.True(slots[1].Powered);
            Assert.Equal(3, slots[1].PowerValue);
            PixelWorldScene.Click(Get<GenericUIButton>(puzzle, "solveButton"));
            // The run ends once the panel is solved and the player is enabled again.
            scene.RunUntil(() => panel.Solved && scene.Player.enabled);
            EngineHost.RunFrame();

            Assert.False(ui.Active);
            // The bridge's blocking collider turns off at once, and its sprite switches to the on
            // sprite within 0.4 s.
            Assert.False(Get<Collider2D>(bridge, "blockingCollider").enabled);
            EngineHost.RunSeconds(0.4f);
            Assert.Equal(Get<Sprite>(bridge, "bridgeOnSprite"), Get<SpriteRenderer>(bridge, "bridgeRenderer").sprite);
            // After reloading from file and the scene, the panel's collider stays off and the
            // bridge is still on, so both states come from the save.
            SaveManager.LoadFromFile();
            SceneManager.LoadScene("GBC_Temple_Tech");
            EngineHost.RunFrame();
            Assert.False(panel.GetComponent<Collider2D>().enabled);
            Assert.Equal(Get<Sprite>(bridge, "bridgeOnSprite"), Get<SpriteRenderer>(bridge, "bridgeRenderer").sprite);
            AssertNoEngineErrors();
        }
    }
}
