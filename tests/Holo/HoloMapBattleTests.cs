/*
 * Checks one battle on the holo map from start to end. The starting area's south node is turned
 * into a battle node, and the scene is loaded with the battle table added by AddBattleTable.
 * Clicking south starts the card battle. The test wins it with one strengthened card and waits for
 * the marker to land on the area below. It then checks the coins, the bounty and the saved cleared
 * battle, and checks that the south node reads as cleared after walking back north.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    /// <summary>
    /// The holo scene with the Part 3 battle table of tests/Battle on it. The scene holds one
    /// camera, cursor, text box, UI, items manager and P03, so the table's own copies of these are
    /// dropped and P03's face screen gets the table's screen buttons.
    /// </summary>
    public class HoloMapBattleTests : HoloTest
    {
        private BattleScene table;

        private void AddBattleTable()
        {
            // The snapshots are taken before BattleScene.Build runs, so the holo scene's instances
            // are the ones kept and only instances made by the table's build are destroyed later.
            Action[] dropCopies = { DropCopies<ViewManager>(), DropCopies<InteractionCursor>(), DropCopies<TextDisplayer>(), DropCopies<UIManager>(), DropCopies<ItemsManager>(), DropCopies<P03AnimationController>() };
            table = BattleScene.Build(s =>
            {
                // This removes the table's own camera object, found through its view manager's
                // cameraParent field, so only the holo scene's camera remains.
                UnityEngine.Object.DestroyImmediate(Get<Transform>(s.Views, "cameraParent").gameObject);
                foreach (Action drop in dropCopies)
                {
                    drop();
                }
                // The face collider starts disabled and is handed to the added
                // P03ScreenInteractables through its faceCollider field.
                BoxCollider faceCollider = FaceObjects.AddComponent<BoxCollider>();
                faceCollider.enabled = false;
                Set(P03.gameObject.AddComponent<P03ScreenInteractables>(), "faceCollider", faceCollider);
            });
            // Once the table's duplicate managers are gone, its references are pointed at the holo
            // scene's ones, so calls through the table reach live objects.
            table.Views = Views;
            table.Cursor = Cursor;
            table.Text = Text;
            table.P03 = P03;
        }

        /// <summary>
        /// Notes the scene's objects of a type now; the returned action destroys those made since.
        /// </summary>
        private static Action DropCopies<T>() where T : Component
        {
            // This is a snapshot taken when DropCopies is called; the returned action compares
            // against it by reference.
            List<T> kept = new List<T>(UnityEngine.Object.FindObjectsOfType<T>());
            return () =>
            {
                foreach (T copy in UnityEngine.Object.FindObjectsOfType<T>())
                {
                    if (!kept.Contains(copy))
                    {
                        // The whole GameObject of each new copy is destroyed, not just the
                        // component, so its other components go with it.
                        UnityEngine.Object.DestroyImmediate(copy.gameObject);
                    }
                }
            };
        }

        [Fact]
        public void ABattleOnTheWayIsFoughtOnTheTableThenTheMarkerMovesOnWithTheBountyAndTheWayStaysCleared()
        {
            EncounterBlueprintData blueprint = ScriptableObject.CreateInstance<EncounterBlueprintData>();
            // The blueprint gets a single empty turn, so no enemy cards are queued.
            blueprint.turns.Add(new List<EncounterBlueprintData.CardBlueprint>());
            // The area is registered again under the same name with the same directions (east,
            // south, west), after the constructor's registration. The setup turns its south node
            // into a battle node that uses the blueprint.
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) =>
            {
                Set(holo.GetMoveNode(LookDirection.South), "nodeType", HoloMapNode.NodeDataType.MoveAreaBattle);
                Set(holo.GetMoveNode(LookDirection.South), "blueprintData", blueprint);
            });
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton");
            LoadPart3Scene(AddBattleTable);

            Click(DirectionNode(LookDirection.South));
            Assert.True(table.RunUntil(() => table.PlayerCanAct, 3000), "battle started");
            Assert.Equal(GameState.CardBattle, Flow.CurrentGameState);
            // 7 damage: 5 tip the scales, the 2 over become coins and bounty on top of the win's 10.
            table.PutCard("Automaton", table.PlayerSlots[0], i => i.Mods.Add(new CardModificationInfo(5, 0)));
            table.RingBell();
            Assert.True(table.RunUntil(() => table.Turns.GameEnded, 6000), "battle ended");
            Assert.True(table.Turns.PlayerWon);
            // Leaving area (2,0) southwards puts the marker at grid row 1, the area
            // StartingArea_2_1.
            Assert.True(table.RunUntil(() => Flow.CurrentGameState == GameState.Map && Areas.CurrentArea.GridY == 1 && !Areas.MovingAreas, 3000), "moved on");

            Assert.Equal(2, Part3SaveData.Data.currency);
            Assert.Equal(12, Part3SaveData.Data.bounty);
            // The save entry's id combines the instantiated prefab's name with its grid
            // coordinates.
            Part3SaveData.MapAreaStateData start = Part3SaveData.Data.areaData.Find(a => a.id == "StartingArea_2_0(Clone)(2,0)");
            Assert.Equal(new[] { LookDirection.South }, start.clearedBattles.ToArray());
            // Going north returns to row 0, where the south node should read as cleared from the
            // saved record.
            Click(DirectionNode(LookDirection.North));
            EngineHost.RunUntil(() => Areas.CurrentArea.GridY == 0 && !Areas.MovingAreas, 600);
            Assert.True(DirectionNode(LookDirection.South).Cleared);
            AssertNoEngineErrors();
        }
    }
}
