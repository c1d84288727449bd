using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// Map x runs from 0 to 1 across; y runs along the map in the same units, row spacing 0.185.
	/// </summary>
	public class MapGenerator
	{
		public class SceneryAvoidPoint
		{
			public SceneryAvoidPoint(Vector2 position, float radius)
			{
				this.position = position;
				this.radius = radius;
			}

			public Vector2 position;

			public float radius;
		}

		public const int DEFAULT_GRID_WIDTH = 3;

		public const int DEFAULT_GRID_LENGTH = 13;

		private const float EXTRA_ROW_NODE_CHANCE = 0.33f;

		private const float EXTRA_ROW_SPECIALNODE_CHANCE = 0.66f;

		private const float CHOOSENODE_SPECIALNODE_CHANCE = 0.33f;

		private const float CHOOSENODE_SPECIALNODE_CHANCE_SNOWLINE = 0.66f;

		private const float FIRST_NODE_Y = 0.4f;

		private const float NODE_POSITION_OFFSET = 0.025f;

		private const float NODE_X_SPACING = 0.9f;

		private const float NODE_Y_SPACING = 0.185f;

		private const float X_CENTER = 0.5f;

		private const float NODE_AVOID_RADIUS = 0.065f;

		private const float LARGE_NODE_AVOID_RADIUS = 0.12f;

		private const float PATH_AVOID_RADIUS = 0.0475f;

		public const int BATTLE_NODE_FREQUENCY = 3;

		private const int BATTLE_NODE_ORDER = 0;

		private const int CHOOSE_NODE_ORDER = 1;

		private const int SPECIAL_NODE_ORDER = 2;

		private const float SCENERY_EXTENSION_LENGTH = 1f;

		private static bool TribeBasedChoiceUnlocked
		{
			get
			{
				return StoryEventsData.EventCompleted(StoryEvent.TutorialRun2Completed);
			}
		}

		public static MapData GenerateMap(RegionData region, int gridWidth, int gridLength, PredefinedNodes predefinedNodes = null, PredefinedScenery predefinedScenery = null)
		{
			MapData mapData = new MapData();
			// Example: 13 rows give a map length of 13 × 0.185 = 2.405.
			mapData.mapLength = (float)gridLength * NODE_Y_SPACING;
			mapData.gridLength = gridLength;
			List<NodeData> list;
			// Region-defined nodes take their row count from nodeRows and skip PositionNodes, so
			// they keep their authored positions.
			if (region.predefinedNodes != null)
			{
				list = GenerateNodes(region.predefinedNodes.nodeRows.Count, gridWidth, region.predefinedNodes);
			}
			else
			{
				list = GenerateNodes(gridLength, gridWidth, predefinedNodes);
				PositionNodes(list, mapData.mapLength, gridWidth, gridLength);
			}
			mapData.nodeData = list;
			// Scenery is rebuilt later from this seed, 0 to 9999.
			mapData.sceneryRandomSeed = UnityEngine.Random.Range(0, 10000);
			return mapData;
		}

		public static List<SceneryElementData> GenerateScenery(int randomSeed, RegionData region, List<NodeData> nodes, float mapLength, PredefinedScenery predefinedScenery = null)
		{
			List<SceneryElementData> list = new List<SceneryElementData>();
			// Predefined elements go in first so filler placement avoids them.
			if (predefinedScenery != null)
			{
				foreach (SceneryElementData sceneryElementData in predefinedScenery.scenery)
				{
					list.Add(InitializeSceneryElement(sceneryElementData, sceneryElementData.data));
				}
			}
			if (region.predefinedScenery != null)
			{
				foreach (SceneryElementData sceneryElementData2 in region.predefinedScenery.scenery)
				{
					list.Add(InitializeSceneryElement(sceneryElementData2, sceneryElementData2.data));
				}
			}
			List<SceneryAvoidPoint> nodeAndPathPoints = GetNodeAndPathPoints(nodes);
			foreach (ScarceSceneryEntry sceneryEntry in region.scarceScenery)
			{
				list.AddRange(GenerateScarceScenery(randomSeed, sceneryEntry, list, nodeAndPathPoints, mapLength));
				// Each entry starts 1000 seeds past the last, so entries draw from separate
				// ranges.
				randomSeed += 1000;
			}
			foreach (FillerSceneryEntry sceneryEntry2 in region.fillerScenery)
			{
				// Filler covers one extra unit past the map end.
				list.AddRange(GenerateFillerScenery(randomSeed, sceneryEntry2, list, nodeAndPathPoints, mapLength + 1f));
				randomSeed += 1000;
			}
			return list;
		}

		private static List<SceneryElementData> GenerateScarceScenery(int randomSeed, ScarceSceneryEntry sceneryEntry, List<SceneryElementData> existingScenery, List<SceneryAvoidPoint> nodePoints, float mapLength)
		{
			List<SceneryElementData> list = new List<SceneryElementData>();
			int num = SeededRandom.Range(sceneryEntry.minInstances, sceneryEntry.maxInstances + 1, randomSeed);
			for (int i = 0; i < num; i++)
			{
				// Starting on the first node always fails the avoid test, which forces at least
				// one random draw; nodes must not be empty.
				Vector2 position = nodePoints[0].position;
				// Scarce instances avoid nodes, paths and earlier instances of this entry only,
				// not other scenery.
				while (nodePoints.Exists((SceneryAvoidPoint p) => Vector2.Distance(p.position, position) < p.radius) || list.Exists((SceneryElementData s) => Vector2.Distance(s.position, position) < sceneryEntry.data.radius))
				{
					// x in [0, 1), y in [0, mapLength).
					position = new Vector2(SeededRandom.Value(randomSeed++), SeededRandom.Value(randomSeed++) * mapLength);
				}
				list.Add(CreateElementAtPosition(position, sceneryEntry.data, Vector2.zero, randomSeed++));
			}
			return list;
		}

		private static List<SceneryElementData> GenerateFillerScenery(int randomSeed, FillerSceneryEntry sceneryEntry, List<SceneryElementData> existingScenery, List<SceneryAvoidPoint> nodePoints, float mapLength)
		{
			List<SceneryElementData> list = new List<SceneryElementData>();
			float radius = sceneryEntry.data.radius;
			// Example: radius 0.1 and length 3.405 give 10 columns by 34 rows.
			int num = Mathf.RoundToInt(1f / radius);
			int num2 = Mathf.RoundToInt(mapLength / radius);
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num2; j++)
				{
					Vector2 position = new Vector2(radius * (float)i, radius * (float)j);
					// Each cell is jittered by up to half the radius.
					position += SeededRandom.InsideUnitCircle(randomSeed++) * radius * 0.5f;
					// Uses each existing element's own radius; elements of this same entry are not
					// in existingScenery until the call returns, so they may overlap.
					if (!nodePoints.Exists((SceneryAvoidPoint p) => Vector2.Distance(p.position, position) < p.radius) && !existingScenery.Exists((SceneryElementData s) => Vector2.Distance(s.position, position) < s.data.radius))
					{
						// Perlin height samples the unjittered cell corner.
						list.Add(CreateElementAtPosition(position, sceneryEntry.data, new Vector2(radius * (float)i, radius * (float)j), randomSeed++));
					}
				}
			}
			return list;
		}

		private static SceneryElementData InitializeSceneryElement(SceneryElementData element, SceneryData sceneryData)
		{
			element.id = GetNewID();
			element.SetPrefabPath(SceneryData.PREFABS_ROOT + sceneryData.GetRandomPrefabId());
			element.data = sceneryData;
			return element;
		}

		private static SceneryElementData CreateElementAtPosition(Vector2 position, SceneryData sceneryData, Vector2 perlinSampleCoords, int randomSeed)
		{
			SceneryElementData sceneryElementData = InitializeSceneryElement(new SceneryElementData(), sceneryData);
			sceneryElementData.position = position;
			// Example: min 1, max 2, value 0.5 gives 1.5, used for both x and z.
			float num = sceneryData.minScale.x + SeededRandom.Value(randomSeed++) * (sceneryData.maxScale.x - sceneryData.minScale.x);
			// Height uses Unity's global random unless perlin height is on, so it does not follow
			// the seed.
			float num2 = UnityEngine.Random.value;
			if (sceneryData.perlinNoiseHeight)
			{
				num2 = Mathf.PerlinNoise(perlinSampleCoords.x, perlinSampleCoords.y);
			}
			float num3 = sceneryData.minScale.y + num2 * (sceneryData.maxScale.y - sceneryData.minScale.y);
			sceneryElementData.scale = new Vector3(num, num3, num);
			float y = SeededRandom.Value(randomSeed++) * 360f;
			// Keeps the data's x and z tilt and replaces y with a seeded yaw.
			sceneryElementData.rotation = new Vector3(sceneryData.baseEulers.x, y, sceneryData.baseEulers.z);
			return sceneryElementData;
		}

		private static void PositionNodes(List<NodeData> nodes, float mapLength, int gridWidth, int gridLength)
		{
			// Equals NODE_Y_SPACING when mapLength came from GenerateMap.
			float num = mapLength / (float)gridLength;
			// Width 3 gives a column spacing of 0.3.
			float num2 = 1f / (float)gridWidth * NODE_X_SPACING;
			for (int i = 0; i < gridLength; i++)
			{
				List<NodeData> list = nodes.FindAll((NodeData x) => x.gridY == i);
				list.Sort((NodeData a, NodeData b) => (a.gridX <= b.gridX) ? (-1) : 1);
				// Centres the row: 2 nodes at 0.35 and 0.65, 3 at 0.2, 0.5 and 0.8.
				float num3 = 0.5f - num2 * (float)list.Count * 0.5f + num2 * 0.5f;
				foreach (NodeData nodeData in list)
				{
					// x comes from the node's rank in the row, not its gridX, so empty columns
					// close up.
					float num4 = num3 + (float)list.IndexOf(nodeData) * num2;
					// Row 0 sits at 0.4 and row 12 at 0.4 + 12 × 0.185 = 2.62.
					float num5 = FIRST_NODE_Y + (float)nodeData.gridY * num;
					if (i == gridLength - 1)
					{
						// The last row is pushed up by the node avoid radius.
						num5 += NODE_AVOID_RADIUS;
					}
					// The offset is exactly 0.025 in a random direction.
					nodeData.position = new Vector2(num4, num5) + UnityEngine.Random.insideUnitCircle.normalized * NODE_POSITION_OFFSET;
					// Keeps y at 0.025 or above.
					nodeData.position.y = Mathf.Max(NODE_POSITION_OFFSET, nodeData.position.y);
				}
			}
		}

		/// <summary>
		/// Grid cells are indexed [x, y]; the result is ordered row by row.
		/// </summary>
		private static List<NodeData> GenerateNodes(int length, int width, PredefinedNodes predefinedNodes)
		{
			NodeData[,] array = new NodeData[width, length];
			List<NodeData> list = new List<NodeData>();
			for (int i = 0; i < length; i++)
			{
				List<NodeData> list2 = new List<NodeData>();
				// These are the asset's own nodes: they get new ids and grid coordinates, and
				// their links are cleared and rebuilt; a row must not be longer than width.
				if (predefinedNodes != null && predefinedNodes.nodeRows.Count > i)
				{
					list2 = predefinedNodes.nodeRows[i];
					for (int j = 0; j < list2.Count; j++)
					{
						list2[j].gridX = j;
						list2[j].gridY = i;
						list2[j].id = GetNewID();
						list2[j].connectedNodes.Clear();
						array[j, i] = list2[j];
					}
				}
				else
				{
					// Rows cycle in threes: battle when y % 3 is 0, choice when 1, special when 2.
					bool flag = i % 3 == 2;
					bool flag2 = i % 3 == 0;
					bool flag3 = !flag && !flag2;
					int num = width;
					// Until tribe choices unlock, choice rows use only columns 0 and 1.
					if (flag3 && !TribeBasedChoiceUnlocked)
					{
						num = 2;
					}
					// Every row gets one node in a random column.
					int num2 = UnityEngine.Random.Range(0, num);
					array[num2, i] = CreateNode(num2, i, list2, list, length);
					list2.Add(array[num2, i]);
					float num3 = (!flag) ? 0.33f : 0.66f;
					int num4 = 1;
					// A row after a totem battle row is forced to hold at least two nodes.
					if (list.Exists((NodeData x) => x.gridY == i - 1 && x is TotemBattleNodeData))
					{
						num4 = 2;
					}
					for (int k = 0; k < num; k++)
					{
						// The first and last rows never get extra nodes, so the start and boss
						// rows hold one each.
						if ((UnityEngine.Random.value < num3 || list2.Count < num4) && k != num2 && i > 0 && i < length - 1)
						{
							array[k, i] = CreateNode(k, i, list2, list, length);
							list2.Add(array[k, i]);
							// Battle rows stop at two nodes.
							if (list2.Count == 2 && flag2)
							{
								break;
							}
						}
					}
					// Until pelt trading is learned, a row with a pelt node keeps only pelt nodes;
					// their grid cells are cleared so the linking passes skip them.
					if (!ProgressionData.LearnedMechanic(MechanicsConcept.TradingPelts) && list2.Exists((NodeData x) => x is TradePeltsNodeData || x is BuyPeltsNodeData))
					{
						foreach (NodeData nodeData in list2.FindAll((NodeData x) => !(x is TradePeltsNodeData) && !(x is BuyPeltsNodeData)))
						{
							array[nodeData.gridX, nodeData.gridY] = null;
							list2.Remove(nodeData);
						}
					}
				}
				list.AddRange(list2);
			}
			foreach (NodeData nodeData2 in list)
			{
				// Forward pass: each node links to one random nearest node in the next row.
				if (nodeData2.gridY + 1 < length)
				{
					List<NodeData> closestNodesInRow = GetClosestNodesInRow(nodeData2, nodeData2.gridY + 1, array);
					NodeData item = closestNodesInRow[UnityEngine.Random.Range(0, closestNodesInRow.Count)];
					nodeData2.connectedNodes.Add(item);
				}
			}
			foreach (NodeData nodeData3 in list)
			{
				NodeData node = nodeData3;
				// Backward pass: a node nothing links to gets a link from a nearest node in the
				// row before, so every row past 0 is reachable.
				if (node.gridY - 1 >= 0 && !list.Exists((NodeData x) => x.connectedNodes.Contains(node)))
				{
					List<NodeData> closestNodesInRow2 = GetClosestNodesInRow(node, node.gridY - 1, array);
					closestNodesInRow2[UnityEngine.Random.Range(0, closestNodesInRow2.Count)].connectedNodes.Add(node);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns every occupied cell at the least column distance; from x = 1, nodes at 0 and 2
		/// both come back. An empty row gives an empty list.
		/// </summary>
		private static List<NodeData> GetClosestNodesInRow(NodeData node, int rowIndex, NodeData[,] grid)
		{
			int length = grid.GetLength(0);
			List<NodeData> list = new List<NodeData>();
			int num = int.MaxValue;
			for (int i = 0; i < length; i++)
			{
				NodeData nodeData = grid[i, rowIndex];
				int num2 = Mathf.Abs(node.gridX - i);
				if (nodeData != null)
				{
					if (num2 == num)
					{
						list.Add(nodeData);
					}
					else if (num2 < num)
					{
						list.Clear();
						list.Add(nodeData);
						num = num2;
					}
				}
			}
			return list;
		}

		private static List<SceneryAvoidPoint> GetNodeAndPathPoints(List<NodeData> nodes)
		{
			List<SceneryAvoidPoint> list = new List<SceneryAvoidPoint>();
			foreach (NodeData nodeData in nodes)
			{
				if (nodeData is BossBattleNodeData)
				{
					// Boss nodes keep a wider clearing, 0.12 against 0.065.
					list.Add(new SceneryAvoidPoint(nodeData.position, LARGE_NODE_AVOID_RADIUS));
				}
				else
				{
					list.Add(new SceneryAvoidPoint(nodeData.position, NODE_AVOID_RADIUS));
				}
				foreach (NodeData nodeData2 in nodeData.connectedNodes)
				{
					// Each link is marked at its quarter, half and three-quarter points.
					Vector2 vector = CustomMath.MidPoint(nodeData.position, nodeData2.position);
					list.Add(new SceneryAvoidPoint(vector, PATH_AVOID_RADIUS));
					list.Add(new SceneryAvoidPoint(CustomMath.MidPoint(vector, nodeData.position), PATH_AVOID_RADIUS));
					list.Add(new SceneryAvoidPoint(CustomMath.MidPoint(nodeData2.position, vector), PATH_AVOID_RADIUS));
				}
			}
			// The last node is taken as the map's end; 13 points trail 0.6 past it, whatever the
			// actual grid length.
			NodeData nodeData3 = nodes[nodes.Count - 1];
			for (int i = 0; i < DEFAULT_GRID_LENGTH; i++)
			{
				list.Add(new SceneryAvoidPoint(new Vector2(nodeData3.position.x, nodeData3.position.y + (float)i * 0.05f), PATH_AVOID_RADIUS));
			}
			return list;
		}

		private static NodeData CreateNode(int x, int y, List<NodeData> nodesInRow, List<NodeData> previousNodes, int mapLength)
		{
			NodeData nodeData = null;
			// Row 0 is a plain start node.
			if (y == 0)
			{
				nodeData = new NodeData();
			}
			else if (y % 3 == 0)
			{
				// The boss appears only when the last row is a battle row, as with 13 rows. Every
				// battle row node gets difficulty regionTier × 6 + (y + 1) / 3 − 1: row 3 at tier
				// 0 gives 0, row 12 at tier 1 gives 9.
				if (y + 1 == mapLength)
				{
					// The region's bosses list must not be empty.
					nodeData = new BossBattleNodeData();
					(nodeData as BossBattleNodeData).bossType = RunState.CurrentMapRegion.bosses[UnityEngine.Random.Range(0, RunState.CurrentMapRegion.bosses.Count)];
					(nodeData as BossBattleNodeData).specialBattleId = BossBattleSequencer.GetSequencerIdForBoss((nodeData as BossBattleNodeData).bossType);
				}
				else if (nodesInRow.Exists((NodeData n) => n is CardBattleNodeData))
				{
					// A second battle node in a row becomes a totem battle.
					nodeData = new TotemBattleNodeData();
				}
				else
				{
					nodeData = new CardBattleNodeData();
				}
				(nodeData as CardBattleNodeData).difficulty = RunState.Run.regionTier * 6 + (y + 1) / 3 - 1;
			}
			else if (y % 3 == 1)
			{
				// Special nodes replace choices a third of the time up to tier 1, two thirds
				// after.
				float num = (RunState.CurrentRegionTier <= 1) ? 0.33f : 0.66f;
				if (UnityEngine.Random.value < num)
				{
					List<NodeData> list = new List<NodeData>();
					list.Add(new BuyPeltsNodeData());
					list.Add(new TradePeltsNodeData());
					list.Add(new DeckTrialNodeData());
					list.Add(new BoulderChoiceNodeData());
					nodeData = ChooseSpecialNodeFromPossibilities(list, y, previousNodes, nodesInRow);
				}
				// Also covers the case where no special type passed the filter.
				if (nodeData == null)
				{
					nodeData = new CardChoicesNodeData();
					// Once the row has a Random choice node, this one takes a type the row lacks.
					// Deathcard also needs none earlier in the map and at least 9 choosable mods;
					// if nothing qualifies, the default type stays.
					if (nodesInRow.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Random))
					{
						List<CardChoicesType> list2 = new List<CardChoicesType>();
						if (!nodesInRow.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Cost))
						{
							list2.Add(CardChoicesType.Cost);
						}
						if (!nodesInRow.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Tribe) && TribeBasedChoiceUnlocked)
						{
							list2.Add(CardChoicesType.Tribe);
						}
						if (!nodesInRow.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Deathcard) && !previousNodes.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Deathcard) && SaveManager.SaveFile.GetChoosableDeathcardMods().Count >= 9)
						{
							list2.Add(CardChoicesType.Deathcard);
						}
						if (list2.Count > 0)
						{
							(nodeData as CardChoicesNodeData).choicesType = list2[UnityEngine.Random.Range(0, list2.Count)];
						}
					}
				}
			}
			else
			{
				List<NodeData> list3 = new List<NodeData>();
				list3.Add(new CardMergeNodeData());
				list3.Add(new GainConsumablesNodeData());
				list3.Add(new BuildTotemNodeData());
				list3.Add(new DuplicateMergeNodeData());
				list3.Add(new CardRemoveNodeData());
				list3.Add(new CardStatBoostNodeData());
				nodeData = ChooseSpecialNodeFromPossibilities(list3, y, previousNodes, nodesInRow);
			}
			// Special rows fall back to card choices when every type is filtered out.
			if (nodeData == null)
			{
				nodeData = new CardChoicesNodeData();
			}
			nodeData.gridX = x;
			nodeData.gridY = y;
			nodeData.id = GetNewID();
			return nodeData;
		}

		private static NodeData ChooseSpecialNodeFromPossibilities(List<NodeData> possibilities, int y, List<NodeData> previousNodes, List<NodeData> nodesInRow)
		{
			// Drops types whose prerequisites fail or that the row already has, so no row repeats
			// a type.
			possibilities.RemoveAll((NodeData n) => !n.MapGenerationPrequisitesMet(y, previousNodes) || nodesInRow.Exists((NodeData nR) => nR.GetType() == n.GetType()));
			if (possibilities.Count > 0)
			{
				List<NodeData> list = possibilities.FindAll((NodeData n) => n.ForceMapGeneration(y, previousNodes));
				if (list.Count > 0)
				{
					// A forced type wins over the random pick, the first in list order.
					return list[0];
				}
				return possibilities[UnityEngine.Random.Range(0, possibilities.Count)];
			}
			return null;
		}

		/// <summary>
		/// Returns 1, 2, and so on across all maps; on reaching int.MaxValue it returns 0 instead
		/// and counts on from there.
		/// </summary>
		private static int GetNewID()
		{
			idTicker++;
			if (idTicker == 2147483647)
			{
				idTicker = 0;
			}
			return idTicker;
		}

		private static int idTicker;
	}
}
