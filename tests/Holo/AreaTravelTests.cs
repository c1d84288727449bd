using System.IO;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class AreaTravelTests : HoloTest
    {
        [Fact]
        public void ClickingTheSouthNodeMovesOneCellDownTheGrid()
        {
            LoadPart3Scene();
            Assert.Equal("StartingArea_2_0(Clone)", Areas.CurrentArea.name);

            Click(DirectionNode(LookDirection.South));
            Assert.True(EngineHost.RunUntil(() => !Areas.MovingAreas && Areas.CurrentArea.GridY == 1, 600));

            Assert.Equal(2, Part3SaveData.Data.playerPos.gridX);
            Assert.Equal(1, Part3SaveData.Data.playerPos.gridY);
            Assert.Equal(Areas.CurrentArea.CenterPosition.x, Marker.transform.position.x, 3);
            AssertNoEngineErrors();
        }

        [Fact]
        public void WalkingIntoATransitionCellSwitchesWorldAndTheFirstWaypointBecomesTheCheckpoint()
        {
            LoadPart3Scene();

            Click(DirectionNode(LookDirection.West));
            Assert.True(EngineHost.RunUntil(() => !Areas.MovingAreas && Areas.CurrentWorld.Id == "NorthNeutralPath", 1200));

            Assert.Equal("NorthNeutralPath_1_1(Clone)", Areas.CurrentArea.name);
            Assert.Contains("NorthNeutralPath", Part3SaveData.Data.reachedCheckpoints);
            Assert.Equal(1, Part3SaveData.Data.checkpointPos.gridX);
            Assert.Equal("activate", Areas.CurrentArea.transform.Find("Waypoint").GetComponent<Animator>().CurrentStateName);
            SaveManager.LoadFromFile();
            Assert.Equal("NorthNeutralPath", Part3SaveData.Data.checkpointPos.worldId);

            Click(DirectionNode(LookDirection.East));
            Assert.True(EngineHost.RunUntil(() => !Areas.MovingAreas && Areas.CurrentWorld.Id == "StartingArea", 1200));
            Assert.Equal(2, Areas.CurrentArea.GridX);
            Assert.Equal(0, Areas.CurrentArea.GridY);
            AssertNoEngineErrors();
        }
    }
}
