/*
 * Drives the table map through one move. The scene is built with its card choice sequencer
 * cleared. The test checks the marker position and which nodes are clickable at the root, clicks a
 * neighbour, and repeats the checks where the marker lands. The other run tests also use
 * StartPostTutorialRun in their constructors.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class MapTravelTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public MapTravelTests(ITestOutputHelper output)
        {
            this.output = output;
            StartPostTutorialRun();
        }

        /// <summary>
        /// A save past the three tutorial runs (the game's own phase setter), with a new run whose
        /// intro has played.
        /// </summary>
        public static void StartPostTutorialRun()
        {
            GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.PostTutorial);
            // Marking the intro as done lets the table go straight to the map when the scene is
            // built.
            RunState.Run.runIntroCompleted = true;
        }

        [Fact]
        public void TableMapUnrollsWithTheMarkerOnTheRootAndOnlyItsNeighboursClickable()
        {
            // Without the choice sequencer, an event node hands straight back to the map.
            TableScene scene = TableScene.Build(s => Set(s.Handler, "cardChoiceSequencer", null));
            EngineHost.RunUntil(() => scene.Map.FullyUnrolled && InteractionCursor.Instance.gameObject.activeSelf, 600);

            MapNode root = scene.Nodes.nodes.Find(n => n.nodeId == RunState.Run.currentNodeId);
            Assert.Equal(0, root.Data.gridY);
            Assert.Equal(root.transform.position.x, scene.Marker.transform.position.x, 3);
            // A node counts as clickable when its BoxCollider is enabled. At the root, only the
            // root's connected nodes may have one.
            foreach (MapNode node in scene.Nodes.nodes)
            {
                Assert.Equal(root.connectedNodes.Contains(node), node.GetComponent<BoxCollider>().enabled);
            }

            MapNode next = root.connectedNodes[0];
            scene.Click(next);
            // The wait ends only when the current node id has changed and the map is back and
            // fully unrolled. The event node is expected to hand back without a choice, as the
            // comment on the Build call says.
            EngineHost.RunUntil(() => RunState.Run.currentNodeId == next.nodeId && scene.Flow.CurrentGameState == GameState.Map && scene.Map.FullyUnrolled, 1200);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            Assert.Equal(next.nodeId, RunState.Run.currentNodeId);
            MapNode arrived = scene.Nodes.nodes.Find(n => n.nodeId == next.nodeId);
            Assert.Equal(arrived.transform.position.z, scene.Marker.transform.position.z, 2);
            foreach (MapNode node in scene.Nodes.nodes)
            {
                // After the move, only connected nodes in a higher row stay clickable. The row
                // just left is therefore not offered again, even when it is connected.
                Assert.Equal(arrived.connectedNodes.Exists(c => c.nodeId == node.nodeId) && node.Data.gridY > arrived.Data.gridY, node.GetComponent<BoxCollider>().enabled);
            }
            AssertNoEngineErrors();
        }
    }
}
