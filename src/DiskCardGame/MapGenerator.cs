/*
 * Builds a map's node graph and its scenery from region data. GenerateMap lays nodes out row by
 * row. Rows come either from predefined lists or from rolling node kinds on a three-row cycle.
 * Each node is linked to the nearest nodes of the neighbouring rows, and nodes are spread across a
 * strip one unit wide. GenerateScenery is called separately with the stored seed and the
 * positioned nodes: it turns nodes and links into avoidance circles, then adds predefined, scarce
 * and filler scenery around them. One static counter gives ids to nodes and scenery alike.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class MapGenerator
	{
		/// <summary>
		/// A circle in map coordinates inside which generated scenery may not be placed.
		/// </summary>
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

		/// <summary>
		/// Also sets how many trail avoidance points GetNodeAndPathPoints adds above the last node.
		/// </summary>
		public const int DEFAULT_GRID_LENGTH = 13;

		private const float EXTRA_ROW_NODE_CHANCE = 0.33f;

		private const float EXTRA_ROW_SPECIALNODE_CHANCE = 0.66f;

		private const float CHOOSENODE_SPECIALNODE_CHANCE = 0.33f;

		private const float CHOOSENODE_SPECIALNODE_CHANCE_SNOWLINE = 0.66f;

		private const float FIRST_NODE_Y = 0.4f;

		/// <summary>
		/// Each generated node is pushed exactly this far from its slot, in a random direction.
		/// </summary>
		private const float NODE_POSITION_OFFSET = 0.025f;

		private const float NODE_X_SPACING = 0.9f;

		private const float NODE_Y_SPACING = 0.185f;

		private const float X_CENTER = 0.5f;

		private const float NODE_AVOID_RADIUS = 0.065f;

		private const float LARGE_NODE_AVOID_RADIUS = 0.12f;

		private const float PATH_AVOID_RADIUS = 0.0475f;

		/// <summary>
		/// Rows cycle with this period: i % 3 gives 0 for battle rows, 1 for choice rows and 2 for
		/// special rows, so with 13 rows battles fall on rows 3, 6, 9 and 12, while row 0 gets a
		/// plain start node.
		/// </summary>
		public const int BATTLE_NODE_FREQUENCY = 3;

		private const int BATTLE_NODE_ORDER = 0;

		private const int CHOOSE_NODE_ORDER = 1;

		private const int SPECIAL_NODE_ORDER = 2;

		/// <summary>
		/// Filler scenery covers this much extra length past the map's end.
		/// </summary>
		private const float SCENERY_EXTENSION_LENGTH = 1f;

		/// <summary>
		/// Gates tribe card choices and the third column of choice rows.
		/// </summary>
		private static bool TribeBasedChoiceUnlocked
		{
			get
			{
				return StoryEventsData.EventCompleted(StoryEvent.TutorialRun2Completed);
			}
		}

		/// <summary>
		/// mapLength is gridLength * 0.185, so 13 rows give 2.405. When the region has predefined
		/// rows, they replace the procedural rows entirely and PositionNodes is skipped, so those
		/// nodes keep whatever positions they already hold; the predefinedNodes argument instead
		/// fills only the first rows of a procedural map. gridLength is recorded from the argument
		/// in both cases.
		/// </summary>
		public static MapData GenerateMap(RegionData region, int gridWidth, int gridLength, PredefinedNodes predefinedNodes = null, PredefinedScenery predefinedScenery = null)
		{
			MapData mapData = new MapData();
			mapData.mapLength = (float)gridLength * NODE_Y_SPACING;
			mapData.gridLength = gridLength;
			List<NodeData> nodes;
			if (region.predefinedNodes != null)
			{
				nodes = GenerateNodes(region.predefinedNodes.nodeRows.Count, gridWidth, region.predefinedNodes);
			}
			else
			{
				nodes = GenerateNodes(gridLength, gridWidth, predefinedNodes);
				PositionNodes(nodes, mapData.mapLength, gridWidth, gridLength);
			}
			mapData.nodeData = nodes;
			// A value from 0 to 9999, stored so it can later be passed to GenerateScenery as its
			// starting seed.
			mapData.sceneryRandomSeed = UnityEngine.Random.Range(0, 10000);
			return mapData;
		}

		/// <summary>
		/// Scenery is gathered in a fixed order: caller-supplied predefined elements, then the
		/// region's predefined elements, then scarce entries, then filler entries. The growing list
		/// is passed to each filler entry, so every filler entry avoids everything added before it.
		/// </summary>
		public static List<SceneryElementData> GenerateScenery(int randomSeed, RegionData region, List<NodeData> nodes, float mapLength, PredefinedScenery predefinedScenery = null)
		{
			List<SceneryElementData> scenery = new List<SceneryElementData>();
			if (predefinedScenery != null)
			{
				foreach (SceneryElementData predefinedElement in predefinedScenery.scenery)
				{
					// Predefined elements are updated in place, not copied: each gets a fresh id
					// and a randomly chosen prefab.
					scenery.Add(InitializeSceneryElement(predefinedElement, predefinedElement.data));
				}
			}
			if (region.predefinedScenery != null)
			{
				foreach (SceneryElementData regionElement in region.predefinedScenery.scenery)
				{
					scenery.Add(InitializeSceneryElement(regionElement, regionElement.data));
				}
			}
			List<SceneryAvoidPoint> nodeAndPathPoints = GetNodeAndPathPoints(nodes);
			foreach (ScarceSceneryEntry sceneryEntry in region.scarceScenery)
			{
				scenery.AddRange(GenerateScarceScenery(randomSeed, sceneryEntry, scenery, nodeAndPathPoints, mapLength));
				// Each entry starts 1000 seeds later, so consecutive entries begin at different
				// points of the seeded sequence.
				randomSeed += 1000;
			}
			foreach (FillerSceneryEntry fillerEntry in region.fillerScenery)
			{
				// The extra length lets filler run past the last node.
				scenery.AddRange(GenerateFillerScenery(randomSeed, fillerEntry, scenery, nodeAndPathPoints, mapLength + SCENERY_EXTENSION_LENGTH));
				randomSeed += 1000;
			}
			return scenery;
		}

		/// <summary>
		/// Places instances by rejection sampling. Positions are drawn until one lies outside every
		/// node and path circle. It must also be farther than the entry's radius from this entry's
		/// earlier instances.
		/// </summary>
		private static List<SceneryElementData> GenerateScarceScenery(int randomSeed, ScarceSceneryEntry sceneryEntry, List<SceneryElementData> existingScenery, List<SceneryAvoidPoint> nodePoints, float mapLength)
		{
			List<SceneryElementData> instances = new List<SceneryElementData>();
			int instanceCount = SeededRandom.Range(sceneryEntry.minInstances, sceneryEntry.maxInstances + 1, randomSeed);
			for (int i = 0; i < instanceCount; i++)
			{
				// Starting on a node's own position forces the loop below to draw at least once,
				// since the distance to that point is zero.
				Vector2 position = nodePoints[0].position;
				while (nodePoints.Exists((SceneryAvoidPoint p) => Vector2.Distance(p.position, position) < p.radius) || instances.Exists((SceneryElementData s) => Vector2.Distance(s.position, position) < sceneryEntry.data.radius))
				{
					// x is the raw draw across the unit-wide map and only y is scaled by
					// mapLength; each draw uses up one seed.
					position = new Vector2(SeededRandom.Value(randomSeed++), SeededRandom.Value(randomSeed++) * mapLength);
				}
				instances.Add(CreateElementAtPosition(position, sceneryEntry.data, Vector2.zero, randomSeed++));
			}
			return instances;
		}

		/// <summary>
		/// Lays a square lattice, spaced by the entry's radius, over x from 0 to 1 and y up to
		/// mapLength. Each point is jittered by up to half the radius, and points inside node, path
		/// or earlier scenery circles are dropped. With radius 0.1 and mapLength 3.405, that is 10
		/// columns by 34 rows.
		/// </summary>
		private static List<SceneryElementData> GenerateFillerScenery(int randomSeed, FillerSceneryEntry sceneryEntry, List<SceneryElementData> existingScenery, List<SceneryAvoidPoint> nodePoints, float mapLength)
		{
			List<SceneryElementData> filler = new List<SceneryElementData>();
			float radius = sceneryEntry.data.radius;
			int columns = Mathf.RoundToInt(1f / radius);
			int rows = Mathf.RoundToInt(mapLength / radius);
			for (int i = 0; i < columns; i++)
			{
				for (int j = 0; j < rows; j++)
				{
					Vector2 position = new Vector2(radius * (float)i, radius * (float)j);
					position += SeededRandom.InsideUnitCircle(randomSeed++) * radius * 0.5f;
					// Earlier scenery is tested against each element's own radius, not this
					// entry's.
					if (!nodePoints.Exists((SceneryAvoidPoint p) => Vector2.Distance(p.position, position) < p.radius) && !existingScenery.Exists((SceneryElementData s) => Vector2.Distance(s.position, position) < s.data.radius))
					{
						// The unjittered lattice coordinate is the Perlin sample point.
						filler.Add(CreateElementAtPosition(position, sceneryEntry.data, new Vector2(radius * (float)i, radius * (float)j), randomSeed++));
					}
				}
			}
			return filler;
		}

		/// <summary>
		/// Gives the element a new id and a prefab path of PREFABS_ROOT plus a random prefab name,
		/// then attaches the data.
		/// </summary>
		private static SceneryElementData InitializeSceneryElement(SceneryElementData element, SceneryData sceneryData)
		{
			element.id = GetNewID();
			element.SetPrefabPath(SceneryData.PREFABS_ROOT + sceneryData.GetRandomPrefabId());
			element.data = sceneryData;
			return element;
		}

		/// <summary>
		/// The seeded width scale is reused for depth, so x and z always match. Height comes from
		/// Unity's unseeded Random unless perlinNoiseHeight samples Perlin noise at
		/// perlinSampleCoords. Only the yaw is random; x and z rotation come from baseEulers. Seed
		/// increments here are local and don't advance the caller's seed.
		/// </summary>
		private static SceneryElementData CreateElementAtPosition(Vector2 position, SceneryData sceneryData, Vector2 perlinSampleCoords, int randomSeed)
		{
			SceneryElementData sceneryElementData = InitializeSceneryElement(new SceneryElementData(), sceneryData);
			sceneryElementData.position = position;
			float widthScale = sceneryData.minScale.x + SeededRandom.Value(randomSeed++) * (sceneryData.maxScale.x - sceneryData.minScale.x);
			float heightSample = UnityEngine.Random.value;
			if (sceneryData.perlinNoiseHeight)
			{
				heightSample = Mathf.PerlinNoise(perlinSampleCoords.x, perlinSampleCoords.y);
			}
			float heightScale = sceneryData.minScale.y + heightSample * (sceneryData.maxScale.y - sceneryData.minScale.y);
			sceneryElementData.scale = new Vector3(widthScale, heightScale, widthScale);
			float yaw = SeededRandom.Value(randomSeed++) * 360f;
			sceneryElementData.rotation = new Vector3(sceneryData.baseEulers.x, yaw, sceneryData.baseEulers.z);
			return sceneryElementData;
		}

		/// <summary>
		/// Places nodes by their order within a row, not by gridX, so each row is centred whichever
		/// columns it uses. With width 3, columnSpacing is 0.3: a two-node row starts at 0.5 - 0.3
		/// + 0.15 = 0.35 and puts nodes at 0.35 and 0.65, and a one-node row sits at 0.5. Rows
		/// start at y 0.4 and step by mapLength / gridLength.
		/// </summary>
		private static void PositionNodes(List<NodeData> nodes, float mapLength, int gridWidth, int gridLength)
		{
			float rowSpacing = mapLength / (float)gridLength;
			float columnSpacing = 1f / (float)gridWidth * NODE_X_SPACING;
			for (int i = 0; i < gridLength; i++)
			{
				List<NodeData> rowNodes = nodes.FindAll((NodeData x) => x.gridY == i);
				// Orders the row left to right by gridX, so IndexOf gives each node's slot.
				rowNodes.Sort((NodeData a, NodeData b) => (a.gridX <= b.gridX) ? (-1) : 1);
				float rowStartX = X_CENTER - columnSpacing * (float)rowNodes.Count * 0.5f + columnSpacing * 0.5f;
				foreach (NodeData nodeData in rowNodes)
				{
					float nodeX = rowStartX + (float)rowNodes.IndexOf(nodeData) * columnSpacing;
					float nodeY = FIRST_NODE_Y + (float)nodeData.gridY * rowSpacing;
					if (i == gridLength - 1)
					{
						nodeY += NODE_AVOID_RADIUS;
					}
					// Normalising the random vector fixes the offset length at 0.025 and varies
					// only its direction.
					nodeData.position = new Vector2(nodeX, nodeY) + UnityEngine.Random.insideUnitCircle.normalized * NODE_POSITION_OFFSET;
					nodeData.position.y = Mathf.Max(NODE_POSITION_OFFSET, nodeData.position.y);
				}
			}
		}

		/// <summary>
		/// Builds rows in order and then links them. grid is indexed [column, row] and mirrors
		/// allNodes so neighbours can be found by column. A row joins allNodes only once it is
		/// complete, so CreateNode's previousNodes holds earlier rows only.
		/// </summary>
		private static List<NodeData> GenerateNodes(int length, int width, PredefinedNodes predefinedNodes)
		{
			NodeData[,] grid = new NodeData[width, length];
			List<NodeData> allNodes = new List<NodeData>();
			for (int i = 0; i < length; i++)
			{
				List<NodeData> rowNodes = new List<NodeData>();
				if (predefinedNodes != null && predefinedNodes.nodeRows.Count > i)
				{
					// A predefined row is used as given: each node takes its column from its list
					// position, gets a fresh id, and has its links cleared so the passes below
					// rebuild them.
					rowNodes = predefinedNodes.nodeRows[i];
					for (int j = 0; j < rowNodes.Count; j++)
					{
						rowNodes[j].gridX = j;
						rowNodes[j].gridY = i;
						rowNodes[j].id = GetNewID();
						rowNodes[j].connectedNodes.Clear();
						grid[j, i] = rowNodes[j];
					}
				}
				else
				{
					bool isSpecialRow = i % BATTLE_NODE_FREQUENCY == SPECIAL_NODE_ORDER;
					bool isBattleRow = i % BATTLE_NODE_FREQUENCY == BATTLE_NODE_ORDER;
					bool isChoiceRow = !isSpecialRow && !isBattleRow;
					int columnCount = width;
					// Until tribe choices unlock, choice rows use only columns 0 and 1.
					if (isChoiceRow && !TribeBasedChoiceUnlocked)
					{
						columnCount = 2;
					}
					int firstColumn = UnityEngine.Random.Range(0, columnCount);
					grid[firstColumn, i] = CreateNode(firstColumn, i, rowNodes, allNodes, length);
					rowNodes.Add(grid[firstColumn, i]);
					float extraNodeChance = (!isSpecialRow) ? EXTRA_ROW_NODE_CHANCE : EXTRA_ROW_SPECIALNODE_CHANCE;
					int minNodesInRow = 1;
					// A totem battle in the previous row forces this row to hold at least two
					// nodes.
					if (allNodes.Exists((NodeData x) => x.gridY == i - 1 && x is TotemBattleNodeData))
					{
						minNodesInRow = 2;
					}
					for (int k = 0; k < columnCount; k++)
					{
						// Extra nodes never go on the first or last row, so those rows keep just
						// the one node made above; with 13 rows the last row is a battle row and
						// holds a lone boss.
						if ((UnityEngine.Random.value < extraNodeChance || rowNodes.Count < minNodesInRow) && k != firstColumn && i > 0 && i < length - 1)
						{
							grid[k, i] = CreateNode(k, i, rowNodes, allNodes, length);
							rowNodes.Add(grid[k, i]);
							// Battle rows stop at two nodes, and CreateNode turns the second
							// battle in a row into a totem battle.
							if (rowNodes.Count == 2 && isBattleRow)
							{
								break;
							}
						}
					}
					// Before pelt trading is learned, a row containing any pelt node is cut down
					// to its pelt nodes, clearing the removed nodes' grid cells too.
					if (!ProgressionData.LearnedMechanic(MechanicsConcept.TradingPelts) && rowNodes.Exists((NodeData x) => x is TradePeltsNodeData || x is BuyPeltsNodeData))
					{
						foreach (NodeData nodeData in rowNodes.FindAll((NodeData x) => !(x is TradePeltsNodeData) && !(x is BuyPeltsNodeData)))
						{
							grid[nodeData.gridX, nodeData.gridY] = null;
							rowNodes.Remove(nodeData);
						}
					}
				}
				allNodes.AddRange(rowNodes);
			}
			// First pass: each node links forward to one random pick among the nodes nearest by
			// column in the next row.
			foreach (NodeData fromNode in allNodes)
			{
				if (fromNode.gridY + 1 < length)
				{
					List<NodeData> closestNodesInRow = GetClosestNodesInRow(fromNode, fromNode.gridY + 1, grid);
					NodeData linkedNode = closestNodesInRow[UnityEngine.Random.Range(0, closestNodesInRow.Count)];
					fromNode.connectedNodes.Add(linkedNode);
				}
			}
			// Second pass: any node past row 0 that nothing links to gets a link from a random
			// nearest node in the previous row, so every such node can be reached.
			foreach (NodeData nodeData3 in allNodes)
			{
				NodeData node = nodeData3;
				if (node.gridY - 1 >= 0 && !allNodes.Exists((NodeData x) => x.connectedNodes.Contains(node)))
				{
					List<NodeData> closestNodesInPreviousRow = GetClosestNodesInRow(node, node.gridY - 1, grid);
					closestNodesInPreviousRow[UnityEngine.Random.Range(0, closestNodesInPreviousRow.Count)].connectedNodes.Add(node);
				}
			}
			return allNodes;
		}

		/// <summary>
		/// Returns every node in the row at the smallest column distance; grid.GetLength(0) is the
		/// column count. Ties are all kept: from column 1, nodes in columns 0 and 2 both qualify,
		/// while from column 0, column 1 beats column 2. An empty row yields an empty list.
		/// </summary>
		private static List<NodeData> GetClosestNodesInRow(NodeData node, int rowIndex, NodeData[,] grid)
		{
			int length = grid.GetLength(0);
			List<NodeData> closestNodes = new List<NodeData>();
			int closestDistance = int.MaxValue;
			for (int i = 0; i < length; i++)
			{
				NodeData nodeData = grid[i, rowIndex];
				int distance = Mathf.Abs(node.gridX - i);
				if (nodeData != null)
				{
					if (distance == closestDistance)
					{
						closestNodes.Add(nodeData);
					}
					else if (distance < closestDistance)
					{
						closestNodes.Clear();
						closestNodes.Add(nodeData);
						closestDistance = distance;
					}
				}
			}
			return closestNodes;
		}

		/// <summary>
		/// Each node gets a circle of 0.12 for a boss node or 0.065 otherwise. Each link gets three
		/// 0.0475 circles, at its quarter, half and three-quarter points. Last come 13 circles
		/// climbing 0.05 apart from the last node in the list, reaching 0.6 above it.
		/// </summary>
		private static List<SceneryAvoidPoint> GetNodeAndPathPoints(List<NodeData> nodes)
		{
			List<SceneryAvoidPoint> avoidPoints = new List<SceneryAvoidPoint>();
			foreach (NodeData nodeData in nodes)
			{
				if (nodeData is BossBattleNodeData)
				{
					avoidPoints.Add(new SceneryAvoidPoint(nodeData.position, LARGE_NODE_AVOID_RADIUS));
				}
				else
				{
					avoidPoints.Add(new SceneryAvoidPoint(nodeData.position, NODE_AVOID_RADIUS));
				}
				foreach (NodeData connectedNode in nodeData.connectedNodes)
				{
					Vector2 midPoint = CustomMath.MidPoint(nodeData.position, connectedNode.position);
					avoidPoints.Add(new SceneryAvoidPoint(midPoint, PATH_AVOID_RADIUS));
					avoidPoints.Add(new SceneryAvoidPoint(CustomMath.MidPoint(midPoint, nodeData.position), PATH_AVOID_RADIUS));
					avoidPoints.Add(new SceneryAvoidPoint(CustomMath.MidPoint(connectedNode.position, midPoint), PATH_AVOID_RADIUS));
				}
			}
			// Rows are appended in order, so the last node belongs to the final row.
			NodeData lastNode = nodes[nodes.Count - 1];
			for (int i = 0; i < DEFAULT_GRID_LENGTH; i++)
			{
				avoidPoints.Add(new SceneryAvoidPoint(new Vector2(lastNode.position.x, lastNode.position.y + (float)i * 0.05f), PATH_AVOID_RADIUS));
			}
			return avoidPoints;
		}

		/// <summary>
		/// Chooses the node kind from row index y: row 0 is a plain node, then battle, choice and
		/// special rows repeat with period 3. mapLength here is the row count and is used to spot
		/// the boss row.
		/// </summary>
		private static NodeData CreateNode(int x, int y, List<NodeData> nodesInRow, List<NodeData> previousNodes, int mapLength)
		{
			NodeData nodeData = null;
			if (y == 0)
			{
				nodeData = new NodeData();
			}
			else if (y % BATTLE_NODE_FREQUENCY == BATTLE_NODE_ORDER)
			{
				// The last row, if it is a battle row, holds a boss drawn from the current
				// region's bosses. Every battle kind then gets difficulty regionTier * 6 + (y + 1)
				// / 3 - 1 with integer division: in tier 1, row 3 gives 6 + 1 - 1 = 6 and row 12
				// gives 6 + 4 - 1 = 9.
				if (y + 1 == mapLength)
				{
					nodeData = new BossBattleNodeData();
					(nodeData as BossBattleNodeData).bossType = RunState.CurrentMapRegion.bosses[UnityEngine.Random.Range(0, RunState.CurrentMapRegion.bosses.Count)];
					(nodeData as BossBattleNodeData).specialBattleId = BossBattleSequencer.GetSequencerIdForBoss((nodeData as BossBattleNodeData).bossType);
				}
				else if (nodesInRow.Exists((NodeData n) => n is CardBattleNodeData))
				{
					// A second battle node in the same row becomes a totem battle.
					nodeData = new TotemBattleNodeData();
				}
				else
				{
					nodeData = new CardBattleNodeData();
				}
				(nodeData as CardBattleNodeData).difficulty = RunState.Run.regionTier * 6 + (y + 1) / 3 - 1;
			}
			else if (y % BATTLE_NODE_FREQUENCY == CHOOSE_NODE_ORDER)
			{
				// The special node chance is 0.33 while CurrentRegionTier is 1 or less, and 0.66
				// after that.
				float specialNodeChance = (RunState.CurrentRegionTier <= 1) ? CHOOSENODE_SPECIALNODE_CHANCE : CHOOSENODE_SPECIALNODE_CHANCE_SNOWLINE;
				if (UnityEngine.Random.value < specialNodeChance)
				{
					// Candidates that fail their prerequisites or repeat a kind already in the row
					// are dropped, so this can still give null and fall through to a card choice
					// node.
					List<NodeData> specialNodes = new List<NodeData>();
					specialNodes.Add(new BuyPeltsNodeData());
					specialNodes.Add(new TradePeltsNodeData());
					specialNodes.Add(new DeckTrialNodeData());
					specialNodes.Add(new BoulderChoiceNodeData());
					nodeData = ChooseSpecialNodeFromPossibilities(specialNodes, y, previousNodes, nodesInRow);
				}
				if (nodeData == null)
				{
					nodeData = new CardChoicesNodeData();
					// If the row already has a Random choice node, this one takes a type the row
					// lacks. Cost qualifies whenever missing. Tribe qualifies once unlocked.
					// Deathcard qualifies only if neither this row nor an earlier one has it and
					// at least 9 choosable deathcard mods exist. With none missing, the type stays
					// as constructed.
					if (nodesInRow.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Random))
					{
						List<CardChoicesType> missingChoiceTypes = new List<CardChoicesType>();
						if (!nodesInRow.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Cost))
						{
							missingChoiceTypes.Add(CardChoicesType.Cost);
						}
						if (!nodesInRow.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Tribe) && TribeBasedChoiceUnlocked)
						{
							missingChoiceTypes.Add(CardChoicesType.Tribe);
						}
						if (!nodesInRow.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Deathcard) && !previousNodes.Exists((NodeData n) => n is CardChoicesNodeData && (n as CardChoicesNodeData).choicesType == CardChoicesType.Deathcard) && SaveManager.SaveFile.GetChoosableDeathcardMods().Count >= 9)
						{
							missingChoiceTypes.Add(CardChoicesType.Deathcard);
						}
						if (missingChoiceTypes.Count > 0)
						{
							(nodeData as CardChoicesNodeData).choicesType = missingChoiceTypes[UnityEngine.Random.Range(0, missingChoiceTypes.Count)];
						}
					}
				}
			}
			else
			{
				// Special rows draw from six kinds; if none qualifies, the fallback below makes
				// the node a card choice node.
				List<NodeData> specialNodes = new List<NodeData>();
				specialNodes.Add(new CardMergeNodeData());
				specialNodes.Add(new GainConsumablesNodeData());
				specialNodes.Add(new BuildTotemNodeData());
				specialNodes.Add(new DuplicateMergeNodeData());
				specialNodes.Add(new CardRemoveNodeData());
				specialNodes.Add(new CardStatBoostNodeData());
				nodeData = ChooseSpecialNodeFromPossibilities(specialNodes, y, previousNodes, nodesInRow);
			}
			if (nodeData == null)
			{
				nodeData = new CardChoicesNodeData();
			}
			nodeData.gridX = x;
			nodeData.gridY = y;
			nodeData.id = GetNewID();
			return nodeData;
		}

		/// <summary>
		/// Drops candidates whose prerequisites fail or whose exact type is already in the row.
		/// Among the rest, a forced candidate wins, the earliest in list order if several are
		/// forced, so list order acts as priority. Otherwise one is picked uniformly, and null is
		/// returned when nothing remains.
		/// </summary>
		private static NodeData ChooseSpecialNodeFromPossibilities(List<NodeData> possibilities, int y, List<NodeData> previousNodes, List<NodeData> nodesInRow)
		{
			possibilities.RemoveAll((NodeData n) => !n.MapGenerationPrequisitesMet(y, previousNodes) || nodesInRow.Exists((NodeData nR) => nR.GetType() == n.GetType()));
			if (possibilities.Count > 0)
			{
				List<NodeData> forcedNodes = possibilities.FindAll((NodeData n) => n.ForceMapGeneration(y, previousNodes));
				if (forcedNodes.Count > 0)
				{
					return forcedNodes[0];
				}
				return possibilities[UnityEngine.Random.Range(0, possibilities.Count)];
			}
			return null;
		}

		/// <summary>
		/// One static counter serves nodes and scenery across every generated map. The first id is
		/// 1; when the counter reaches int.MaxValue it returns 0 instead and counts on from there.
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
