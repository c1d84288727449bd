/*
 * Checks the map generator's layout rules on fresh maps. The constructor resets the run state for
 * each test. Most tests seed UnityEngine.Random, set story events or learned mechanics, and
 * regenerate the map over several seeds, because one seed cannot show whether a node is possible,
 * forced or absent. One test advances the run to its next region and walks the resulting map.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class MapGenerationTests : EngineTest
    {
        public MapGenerationTests()
        {
            RunState.Run.Initialize();
        }

        /// <summary>
        /// Builds a map for the current region at the default grid size. The result depends on
        /// UnityEngine.Random's state, so callers seed it first.
        /// </summary>
        private static MapData NewMap()
        {
            return MapGenerator.GenerateMap(RunState.CurrentMapRegion, MapGenerator.DEFAULT_GRID_WIDTH, MapGenerator.DEFAULT_GRID_LENGTH);
        }

        [Fact]
        public void NewRunMapCyclesBattleChoiceSpecialRowsEndsInABossAndReachesEveryNode()
        {
            // NextRegion both raises the tier and generates the map that RunState.Run.map holds,
            // with the current node set to its root.
            RunState.Run.NextRegion();
            MapData map = RunState.Run.map;

            Assert.Equal(13, map.gridLength);
            Assert.Equal(map.RootNode.id, RunState.Run.currentNodeId);
            Assert.IsType<NodeData>(map.RootNode);
            Assert.IsType<BossBattleNodeData>(map.EndNode);
            Assert.Equal(RunState.CurrentMapRegion.bosses[0], ((BossBattleNodeData)map.EndNode).bossType);
            // Row 0 is the root, so rows 1 to 12 are checked. Rows 3, 6, 9 and 12 must hold one or
            // two card battles, one of them a totem battle when there are two. Every other row
            // must hold only special nodes.
            for (int y = 1; y < 13; y++)
            {
                List<NodeData> row = map.nodeData.FindAll(n => n.gridY == y);
                Assert.NotEmpty(row);
                // Integer division in the expected difficulty gives row 3 the value 6 + 4/3 - 1 =
                // 6, row 6 gives 7, row 9 gives 8, and row 12 gives 6 + 13/3 - 1 = 9.
                if (y % 3 == 0)
                {
                    Assert.All(row, n => Assert.IsAssignableFrom<CardBattleNodeData>(n));
                    Assert.InRange(row.Count, 1, 2);
                    Assert.True(row.Count == 1 || row.Exists(n => n is TotemBattleNodeData));
                    // Tier 1 (NextRegion raised it from 0): difficulty = 1 * 6 + (y + 1) / 3 - 1.
                    Assert.All(row, n => Assert.Equal(6 + (y + 1) / 3 - 1, ((CardBattleNodeData)n).difficulty));
                }
                else
                {
                    Assert.All(row, n => Assert.IsAssignableFrom<SpecialNodeData>(n));
                }
            }
            // Breadth-first walk along connectedNodes from the root. HashSet.Add returns false for
            // a node already reached, so each node is queued once. The final count equals the node
            // total only if every node can be reached.
            HashSet<NodeData> reached = new HashSet<NodeData> { map.RootNode };
            Queue<NodeData> open = new Queue<NodeData>(reached);
            while (open.Count > 0)
            {
                foreach (NodeData next in open.Dequeue().connectedNodes)
                {
                    if (reached.Add(next))
                    {
                        open.Enqueue(next);
                    }
                }
            }
            Assert.Equal(map.nodeData.Count, reached.Count);
        }

        [Fact]
        public void ChoiceRowsUseTwoColumnsUntilTheSecondTutorialRunIsDone()
        {
            // Before TutorialRun2Completed, no seed may place a node in column 2 of rows 1, 4, 7
            // or 10 (gridY % 3 == 1). Afterwards, at least one of the ten seeds must do so.
            for (int seed = 0; seed < 10; seed++)
            {
                Random.InitState(seed);
                Assert.DoesNotContain(NewMap().nodeData, n => n.gridY % 3 == 1 && n.gridX == 2);
            }
            StoryEventsData.SetEventCompleted(StoryEvent.TutorialRun2Completed);
            bool thirdColumn = false;
            for (int seed = 0; seed < 10; seed++)
            {
                Random.InitState(seed);
                thirdColumn |= NewMap().nodeData.Exists(n => n.gridY % 3 == 1 && n.gridX == 2);
            }
            Assert.True(thirdColumn);
        }

        [Fact]
        public void NodesOfAMechanicAppearOnceItUnlocksAndAreForcedUntilItIsLearned()
        {
            // With no mechanic learned, seed 3 must produce none of the totem or pelt node types.
            Random.InitState(3);
            Assert.DoesNotContain(NewMap().nodeData, n => n is BuildTotemNodeData || n is BuyPeltsNodeData || n is TradePeltsNodeData);

            // Learning OpponentTotems alone makes the totem node appear on every one of five
            // seeds.
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentTotems);
            for (int seed = 0; seed < 5; seed++)
            {
                Random.InitState(seed);
                // Forced: the first special row (row 2) holds the totem node.
                Assert.Contains(NewMap().nodeData, n => n is BuildTotemNodeData && n.gridY == 2);
            }

            // Once BuildingTotems is learned as well, the node is no longer forced, so at least
            // one of ten seeds must lack it in row 2.
            ProgressionData.SetMechanicLearned(MechanicsConcept.BuildingTotems);
            bool missing = false;
            for (int seed = 0; seed < 10; seed++)
            {
                Random.InitState(seed);
                missing |= !NewMap().nodeData.Exists(n => n is BuildTotemNodeData && n.gridY == 2);
            }
            Assert.True(missing);
        }

        [Fact]
        public void UntilPeltTradingIsLearnedARowWithAPeltNodeHoldsOnlyPeltNodes()
        {
            // With DeathCardCreation learned, at least one pelt node must appear over twenty
            // seeds. peltRows counts pelt nodes, not distinct rows. Every row that holds a pelt
            // node must hold only buy or trade pelt nodes.
            ProgressionData.SetMechanicLearned(MechanicsConcept.DeathCardCreation);
            int peltRows = 0;
            for (int seed = 0; seed < 20; seed++)
            {
                Random.InitState(seed);
                MapData map = NewMap();
                foreach (NodeData pelt in map.nodeData.FindAll(n => n is BuyPeltsNodeData || n is TradePeltsNodeData))
                {
                    peltRows++;
                    Assert.All(map.nodeData.FindAll(n => n.gridY == pelt.gridY), n => Assert.True(n is BuyPeltsNodeData || n is TradePeltsNodeData));
                }
            }
            Assert.True(peltRows > 0);
        }
    }
}
