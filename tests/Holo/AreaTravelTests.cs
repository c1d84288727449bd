/*
 * Drives the part-three holo map through its scene. A test may first register a customised area
 * through RegisterArea's setup callback, and the tests that change an area do so before
 * LoadPart3Scene. Each test then clicks a direction node and pumps the engine with
 * EngineHost.RunUntil until the area transition ends. It then checks what the move left behind:
 * the grid position in Part3SaveData, the marker, the ambience loops, the cleared directions, the
 * boss intro or the checkpoint data.
 */
using System.IO;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class AreaTravelTests : HoloTest
    {
        [Fact]
        public void ClickingTheSouthNodeMovesOneCellDownTheGridAndChangesTheAmbience()
        {
            // The setup callback sets the area's audio loop config to Nature, which comes back
            // below as the second loop clip, part3_ambience_nature.
            RegisterArea("StartingArea_2_1", true, false, false, false, setup: (area, holo) => Set(holo, "audioLoopsConfig", HoloMapArea.AudioLoopsConfig.Nature));
            LoadPart3Scene();
            Assert.Equal("StartingArea_2_0(Clone)", Areas.CurrentArea.name);

            // South raises GridY, so from (2,0) the click should land on StartingArea_2_1 at
            // (2,1).
            Click(DirectionNode(LookDirection.South));
            // Waiting on MovingAreas as well as GridY keeps the checks below from running while
            // the transition is still under way.
            Assert.True(EngineHost.RunUntil(() => !Areas.MovingAreas && Areas.CurrentArea.GridY == 1, 600));

            Assert.Equal(2, Part3SaveData.Data.playerPos.gridX);
            Assert.Equal(1, Part3SaveData.Data.playerPos.gridY);
            // Only x is compared, to three decimal places, so the marker must sit horizontally
            // over the new area's centre.
            Assert.Equal(Areas.CurrentArea.CenterPosition.x, Marker.transform.position.x, 3);
            Assert.Equal("part3_ambience", AudioController.Instance.GetLoopSource(0).clip.name);
            Assert.Equal("part3_ambience_nature", AudioController.Instance.GetLoopSource(1).clip.name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AnEventOnTheWayRunsFirstThenTheMoveHappensOnReturnAndTheWayStaysCleared()
        {
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) =>
                Set(holo.GetMoveNode(LookDirection.South), "nodeType", HoloMapNode.NodeDataType.MoveAreaTrade));
            // A SpecialNodeHandler is added at load for the trade event that the south move node
            // now carries.
            LoadPart3Scene(() => new GameObject("SpecialNodeHandler").AddComponent<SpecialNodeHandler>());
            Assert.False(DirectionNode(LookDirection.South).Cleared);

            Click(DirectionNode(LookDirection.South));
            // The event's SpecialCardSequence state must come first; the move to GridY 1 follows
            // it, so that wait gets a larger limit.
            Assert.True(EngineHost.RunUntil(() => Flow.CurrentGameState == GameState.SpecialCardSequence, 600));
            Assert.True(EngineHost.RunUntil(() => Areas.CurrentArea.GridY == 1 && !Areas.MovingAreas, 1200));

            // Saved area ids are the clone name followed by the grid coordinates.
            Part3SaveData.MapAreaStateData start = Part3SaveData.Data.areaData.Find(a => a.id == "StartingArea_2_0(Clone)(2,0)");
            Assert.Equal(new[] { LookDirection.South }, start.clearedDirections.ToArray());
            Assert.Empty(start.clearedBattles);
            // Going back north re-enters the start area, whose south node must now load as cleared
            // from the stored area state.
            Click(DirectionNode(LookDirection.North));
            EngineHost.RunUntil(() => Areas.CurrentArea.GridY == 0 && !Areas.MovingAreas, 600);
            Assert.True(DirectionNode(LookDirection.South).Cleared);
            AssertNoEngineErrors();
        }

        [Fact]
        public void EnteringABossAreaStartsTheBossIntroAndKeepsTheNodesHidden()
        {
            RegisterArea("StartingArea_2_1", true, false, false, false, setup: (area, holo) =>
                Set(holo, "bossNode", MakeNode<HoloMapBossNode>(area, "Boss", Vector2.zero, HoloMapNode.NodeDataType.BossBattle)));
            LoadPart3Scene();

            Click(DirectionNode(LookDirection.South));
            Assert.True(EngineHost.RunUntil(() => Get<GameObject>(Map.ScreenCamera, "battleTextObject").activeSelf, 600));

            // MovingAreas is still true, so the boss intro begins while the move is unfinished,
            // with the view locked and the nodes left in their select state.
            Assert.Same(Areas.CurrentArea.BossNode, Flow.ActiveNode);
            Assert.Equal(ViewLockState.Locked, Views.Controller.LockState);
            Assert.Equal("select", DirectionNode(LookDirection.North).GetComponent<Animator>().CurrentStateName);
            Assert.True(Areas.MovingAreas);
        }

        [Fact]
        public void WalkingIntoATransitionCellSwitchesWorldAndTheFirstWaypointBecomesTheCheckpoint()
        {
            Part3SaveData.Data.unlockedItems.Add(Part3SaveData.ItemUnlock.ShieldGenerator);
            LoadPart3Scene();

            Click(DirectionNode(LookDirection.West));
            Assert.True(EngineHost.RunUntil(() => !Areas.MovingAreas && Areas.CurrentWorld.Id == "NorthNeutralPath", 1200));

            Assert.Equal("NorthNeutralPath_1_1(Clone)", Areas.CurrentArea.name);
            Assert.Contains("NorthNeutralPath", Part3SaveData.Data.reachedCheckpoints);
            Assert.Equal(1, Part3SaveData.Data.checkpointPos.gridX);
            Assert.Equal(new[] { "ShieldGenerator" }, Part3SaveData.Data.items.ToArray());
            Assert.Equal("activate", Areas.CurrentArea.transform.Find("Waypoint").GetComponent<Animator>().CurrentStateName);
            // Reloading from file shows that the checkpoint world was written to the save, not
            // only held in memory.
            SaveManager.LoadFromFile();
            Assert.Equal("NorthNeutralPath", Part3SaveData.Data.checkpointPos.worldId);

            // East from NorthNeutralPath (1,1) leads back into the starting world at (2,0).
            Click(DirectionNode(LookDirection.East));
            Assert.True(EngineHost.RunUntil(() => !Areas.MovingAreas && Areas.CurrentWorld.Id == "StartingArea", 1200));
            Assert.Equal(2, Areas.CurrentArea.GridX);
            Assert.Equal(0, Areas.CurrentArea.GridY);
            AssertNoEngineErrors();
        }
    }
}
