/*
 * Checks the map scenery drawn on a post-tutorial run. The test checks three things: trees keep
 * clear of nodes, hovering a node starts its ink animation, and spawning the map objects again
 * from the run's state gives back the same trees. Shown returns positions in a fixed order so that
 * two spawns can be compared element by element.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class MapSliceTests : EngineTest
    {
        public MapSliceTests()
        {
            MapTravelTests.StartPostTutorialRun();
        }

        /// <summary>
        /// Collects the local position of every MapElement under parent, sorted by x and then by z.
        /// Lists from two spawns then compare equal whatever order the children are in.
        /// </summary>
        private static List<Vector3> Shown(Transform parent)
        {
            List<Vector3> shown = new List<Vector3>();
            foreach (MapElement element in parent.GetComponentsInChildren<MapElement>())
            {
                shown.Add(element.transform.localPosition);
            }
            shown.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.z.CompareTo(b.z));
            return shown;
        }

        [Fact]
        public void TheUnrolledMapShowsItsNodesPathsAndTheSameSeededSceneryClearOfTheNodes()
        {
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            Transform scenery = Get<Transform>(scene.Reader, "sceneryParent");
            List<Vector3> trees = Shown(scenery);

            Assert.NotEmpty(trees);
            Assert.NotEmpty(scene.Reader.GetComponentsInChildren<PathSegment>());
            foreach (MapNode node in scene.Nodes.nodes)
            {
                Vector3 pos = scene.Reader.transform.InverseTransformPoint(node.transform.position);
                // Only x and z are compared, so a tree within 0.2 of a node on the table plane
                // fails the test whatever its height.
                Assert.DoesNotContain(trees, t => Vector2.Distance(new Vector2(t.x, t.z), new Vector2(pos.x, pos.z)) < 0.2f);
            }

            // Hovering a node splashes its ink.
            MapNode next = scene.NodeAt(1, scene.Nodes.nodes.Find(n => n.nodeId == RunState.Run.currentNodeId).connectedNodes[0].Data.gridX);
            EngineHost.RunUntil(() => InteractionCursor.Instance.gameObject.activeSelf, 600);
            scene.Battle.Hover(next);
            // An AnimSpeed of 0.02 on the first splatter is read as the sign that hovering started
            // the ink.
            Assert.Equal(0.02f, Get<List<AnimatingSprite>>(next, "inkSplatters")[0].AnimSpeed);

            // Rolled out again from the saved seed, the same trees stand in the same places.
            scene.Reader.SpawnMapObjects(RunState.Run.map, RunState.Run.currentNodeId, new Vector2(Get<float>(scene.Map, "mapProgress"), Get<float>(scene.Map, "mapProgress") + 1f));
            Assert.Equal(trees, Shown(scenery));

            AssertNoEngineErrors();
        }
    }
}
