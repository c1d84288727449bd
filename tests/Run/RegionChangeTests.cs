/*
 * Checks the region change that happens when the flow returns to the map while the player stands
 * on the current map's end node. It waits for tier 1 and then asserts a new map, the player at its
 * root, the region's light colour and an unlocked view. Engine errors are echoed to the test
 * output to help diagnose a timeout.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class RegionChangeTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public RegionChangeTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void BackOnTheMapAtTheBossNodeTheNextRegionsMapIsRolledOut()
        {
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            MapData firstMap = RunState.Run.map;
            // Placing the player on the end node stands in for having reached the boss node.
            RunState.Run.currentNodeId = firstMap.EndNode.id;

            // The boss battle won, the flow returns to the map.
            scene.Flow.TransitionToGameState(GameState.Map);
            // Done means regionTier has reached 1 and the map has finished changing. The wait
            // allows up to 3000 frames of clicking through dialogue.
            TableScene.RunClickingThrough(() => RunState.Run.regionTier == 1 && !scene.Map.ChangingRegion, 3000);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            Assert.False(scene.Map.ChangingRegion);
            Assert.NotSame(firstMap, RunState.Run.map);
            Assert.Equal(RunState.Run.map.RootNode.id, RunState.Run.currentNodeId);
            Assert.Equal(RunState.CurrentMapRegion.boardLightColor, ExplorableAreaManager.Instance.HangingLight.color);
            Assert.Contains(scene.Nodes.nodes, n => n.nodeId == RunState.Run.currentNodeId);
            Assert.Equal(ViewLockState.Unlocked, ViewManager.Instance.Controller.LockState);
            AssertNoEngineErrors();
        }
    }
}
