/*
 * Builds the visible slice of a generated map: scenery, nodes and path segments whose data y lies
 * strictly inside a sample range. SpawnMapObjects clears the previous slice and regenerates
 * scenery from the map seed. It then places and links nodes and draws paths, including stubs
 * toward nodes outside the range. It also adds a godray path for a boss end node, tints nodes and
 * paths, and gives the node list to the child MapNodeManager. ShowMapSection then shows or hides
 * scenery and shrinks it near the edges of a window measured from the stored sample start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class MapDataReader : ManagedBehaviour
	{
		/// <summary>
		/// Scenery comes from object pools: ClearMapObjects returns it to the pool, while
		/// DestroyScenery destroys it outright.
		/// </summary>
		private List<MapElement> scenery = new List<MapElement>();

		private List<GameObject> miscMapObjects = new List<GameObject>();

		[SerializeField]
		private Transform nodesParent;

		[SerializeField]
		private Transform sceneryParent;

		/// <summary>
		/// Set by SpawnMapObjects. Only x, the sample start, is read, to turn absolute data y into
		/// a y relative to the slice.
		/// </summary>
		private Vector3 currentSampleRange;

		private readonly Vector2 PHYSICAL_MAP_SIZE = new Vector2(8.25f, 7.5f);

		private const float EDGE_BUFFER = 0.1f;

		private const float LARGE_NODE_PATH_OFFSET = 0.25f;

		public const float MIN_SCENERY_SCALE = 0.5f;

		public void ShowMapSection(Vector2 visibleRange, bool visibleAppliesToNodes = false)
		{
			// The window is widened by EDGE_BUFFER at both ends, so items just outside it still
			// show, shrunk.
			visibleRange = new Vector2(visibleRange.x - EDGE_BUFFER, visibleRange.y + EDGE_BUFFER);
			foreach (MapElement mapElement in this.scenery)
			{
				// Only y is tested, and it is relative to the sample start.
				Vector3 relativePosition = (Vector2)(mapElement.Data.position - new Vector2(0f, this.currentSampleRange.x));
				if (this.ElementWithinRange(relativePosition, visibleRange))
				{
					mapElement.gameObject.SetActive(value: true);
					// The scale is the distance to the nearer edge of the widened window divided
					// by EDGE_BUFFER, clamped to 0.5..1. Example: window (0.2, 0.6) widens to
					// (0.1, 0.7). At y 0.13 the distance is 0.03, giving 0.3, which clamps to 0.5.
					// At y 0.3 the distance is 0.2, giving 2, which clamps to 1.
					float edgeScale = Mathf.Clamp(Mathf.Min(Mathf.Abs(relativePosition.y - visibleRange.x), Mathf.Abs(relativePosition.y - visibleRange.y)) / EDGE_BUFFER, MIN_SCENERY_SCALE, 1f);
					// The scale is rebuilt from the data each call, so repeated calls don't
					// compound the shrink.
					mapElement.transform.localScale = (mapElement.Data as SceneryElementData).scale * edgeScale;
				}
				else
				{
					mapElement.gameObject.SetActive(value: false);
				}
			}
		}

		public void SpawnMapObjects(MapData mapData, int currentNodeId, Vector2 sampleRange)
		{
			this.ClearMapObjects();
			this.currentSampleRange = sampleRange;

			MaterialPropertyBlock properties = new MaterialPropertyBlock();
			// Scenery is regenerated from the stored seed, so the same map data gives the same
			// scenery on every spawn.
			List<SceneryElementData> sceneryData = MapGenerator.GenerateScenery(mapData.sceneryRandomSeed, RunState.CurrentMapRegion, mapData.nodeData, mapData.mapLength, RunState.CurrentMapRegion.predefinedScenery);
			foreach (SceneryElementData elementData in sceneryData)
			{
				if (this.ElementWithinRange(elementData.position, sampleRange))
				{
					GameObject sceneryObject = this.SpawnAndPlaceElement(elementData, sampleRange, isScenery: true);
					sceneryObject.transform.localScale = elementData.scale;
					sceneryObject.transform.eulerAngles = elementData.rotation;

					Renderer renderer = sceneryObject.GetComponent<Renderer>();
					// The blend grows with distance from the map's centre line. Local x spans
					// -4.125 to 4.125, so the blend runs from 0 to 0.825; x = 2.5 gives 0.5.
					properties.SetFloat("_Blend", Mathf.Abs(sceneryObject.transform.localPosition.x) / 5f);
					renderer.SetPropertyBlock(properties);
				}
			}

			List<MapNode> spawnedNodes = new List<MapNode>();
			foreach (NodeData nodeData in mapData.nodeData)
			{
				if (this.ElementWithinRange(nodeData.position, sampleRange))
				{
					MapNode spawnedNode = this.SpawnAndPlaceElement(nodeData, sampleRange, isScenery: false).GetComponent<MapNode>();
					spawnedNode.nodeId = nodeData.id;
					spawnedNode.Data = nodeData;
					spawnedNode.SetActive(active: false);
					spawnedNodes.Add(spawnedNode);
				}
			}

			List<PathSegment> paths = new List<PathSegment>();
			foreach (MapNode node in spawnedNodes)
			{
				NodeData sourceNodeData = mapData.nodeData.Find((NodeData x) => x.id == node.nodeId);
				foreach (NodeData connectedData in sourceNodeData.connectedNodes)
				{
					// A connected node inside the slice gets a full path; one outside gets a stub
					// that runs to the slice edge.
					MapNode mapNode = spawnedNodes.Find((MapNode x) => x.nodeId == connectedData.id);
					if (mapNode != null)
					{
						node.connectedNodes.Add(mapNode);

						// add path between the nodes
						Vector3 localPosition = mapNode.transform.localPosition;
						if (mapNode.Data is BossBattleNodeData)
						{
							// offset path so it doesn't overlap with the godrays
							Vector3 toCurrentNode = node.transform.localPosition - mapNode.transform.localPosition;
							// The end point is pulled 0.25 units back toward this node, along the
							// path.
							localPosition += toCurrentNode.normalized * LARGE_NODE_PATH_OFFSET;
						}

						PathSegment pathSegment = this.InstantiatePathSegment(node.transform.localPosition, localPosition);
						paths.Add(pathSegment);
						pathSegment.Nodes.Add(node);
						pathSegment.Nodes.Add(mapNode);
					}
					else
					{
						paths.Add(this.DrawPathToOffscreenNode(node, sourceNodeData, connectedData, sampleRange, new Vector2(0f, 1f)));
					}
				}
				// Stubs are also drawn to predecessors, meaning nodes that list this one as a
				// connection, when they lie outside the slice. Predecessors inside the slice
				// already drew their path in their own forward pass, so no path is drawn twice.
				foreach (NodeData previousNode in mapData.nodeData.FindAll((NodeData x) => x.connectedNodes.Find((NodeData y) => y.id == sourceNodeData.id) != null))
				{
					if (spawnedNodes.Find((MapNode x) => x.nodeId == previousNode.id) == null)
					{
						paths.Add(this.DrawPathToOffscreenNode(node, sourceNodeData, previousNode, sampleRange, new Vector2(0f, 1f)));
					}
				}
			}

			// add death node godray
			MapNode endNode = spawnedNodes.Find((MapNode x) => x.Data == mapData.EndNode);
			if (endNode != null && endNode.Data is BossBattleNodeData)
			{
				// The godray path is placed 0.65 units forward of the boss end node in world
				// space.
				GameObject pathObj = Instantiate(ResourceBank.Get<GameObject>("Prefabs/Map/EndNodePath"));
				pathObj.transform.SetParent(this.nodesParent);
				pathObj.transform.position = endNode.transform.position + Vector3.forward * 0.65f;
				this.miscMapObjects.Add(pathObj);
			}

			// Nodes and paths are tinted only when the current node lies inside this slice.
			MapNode currentNode = spawnedNodes.Find((MapNode x) => x.Data.id == currentNodeId);
			if (currentNode != null)
			{
				this.SetNodeAndPathColors(spawnedNodes, paths, currentNode);
			}

			// set neighbors
			base.GetComponentInChildren<MapNodeManager>().nodes = spawnedNodes;
		}

		public void OnMapRollStart()
		{
			this.scenery.ForEach(x => x.OnMapRollStart());
		}

		public void OnMapUnrollEnd()
		{
			this.scenery.ForEach(x => x.OnMapUnrollEnd());
		}

		public void DestroyScenery()
		{
			foreach (MapElement sceneryElement in this.scenery)
			{
				Destroy(sceneryElement.gameObject);
			}
			this.scenery.Clear();
		}

		private void SetNodeAndPathColors(List<MapNode> nodes, List<PathSegment> paths, MapNode currentNode)
		{
			// The cutoff is the next-row node with the lowest data y, or the current node if the
			// next row has none. Nodes with world z below the cutoff, other than the current node,
			// get translucent white, and all others get black. This includes the cutoff node
			// itself.
			int nextRowIndex = currentNode.Data.gridY +1;
			List<MapNode> nextRowNodes = nodes.FindAll(n => n.Data.gridY == nextRowIndex);

			MapNode closestRow;
			if (nextRowNodes.Count == 0)
			{
				closestRow = currentNode;
			}
			else
			{
				MapNode left = nextRowNodes[0];
				float lowestY = left.Data.position.y;
				foreach (MapNode mapNode in nextRowNodes)
				{
					if (mapNode.Data.position.y < lowestY)
					{
						left = mapNode;
						lowestY = mapNode.Data.position.y;
					}
				}

				closestRow = left;
			}

			Color white = new Color(1f, 1f, 1f, 0.5f);

			foreach (MapNode node in nodes)
			{
				bool isVisible = node.transform.position.z < closestRow.transform.position.z && node != currentNode;
				node.GetComponentInChildren<Renderer>().material.color = isVisible ? white : Color.black;
			}

			foreach (PathSegment pathSegment in paths)
			{
				// A path touching the current node and lying at greater z than it stays black,
				// even when it is below the cutoff.
				bool isVisible = !(pathSegment.Nodes.Contains(currentNode) && pathSegment.transform.position.z > currentNode.transform.position.z) &&
				                 pathSegment.transform.position.z < closestRow.transform.position.z;
				pathSegment.GetComponentInChildren<Renderer>().material.color = isVisible ? white : Color.black;
			}
		}

		private PathSegment DrawPathToOffscreenNode(MapNode node, NodeData nodeData, NodeData offscreenNode, Vector2 sampleRange, Vector2 visibleRange)
		{
			Vector2 offscreenPosition = offscreenNode.position;
			Vector2 nodePosition = nodeData.position;
			bool isAbove = offscreenPosition.y > nodePosition.y;
			// This treats the node-to-offscreen line as y = slope·x + b and solves for x at the
			// edge. Example: node (0.5, 0.4), offscreen (0.7, 0.8), sample start 0.2. Then slope
			// is 2, b is -0.6, the edge is 1.2 and x is 0.9, which maps to local (3.3, 0.025,
			// 3.75).
			float slope = (offscreenPosition.y - nodePosition.y) / (offscreenPosition.x - nodePosition.x);
			float bIncpt = nodePosition.y - slope * nodePosition.x;
			// With the caller's (0, 1) window, the stub ends at data y equal to the sample start
			// for nodes below, or the sample start plus 1 for nodes above.
			float edgeToDrawTo = (isAbove ? visibleRange.y : visibleRange.x) + sampleRange.x;
			float xCoord = (edgeToDrawTo - bIncpt) / slope;
			Vector3 t2 = this.GetRealPosFromDataPos(new Vector2(xCoord, edgeToDrawTo), sampleRange);

			Vector3 nodeStartPos = node.transform.localPosition;
			if (node.Data is BossBattleNodeData)
			{
				// offset path so it doesn't overlap with the godrays
				nodeStartPos += (t2 - node.transform.localPosition).normalized * LARGE_NODE_PATH_OFFSET;
			}

			PathSegment pathSegment = this.InstantiatePathSegment(nodeStartPos, t2);
			// A stub lists only the on-screen node.
			pathSegment.Nodes.Add(node);
			return pathSegment;
		}

		private PathSegment InstantiatePathSegment(Vector3 startPoint, Vector3 endPoint)
		{
			GameObject pathObject = Instantiate(ResourceBank.Get<GameObject>("Prefabs/Map/PathSegment"));
			pathObject.transform.SetParent(this.nodesParent);
			pathObject.transform.position = base.transform.position;
			PathSegment pathSegment = pathObject.GetComponent<PathSegment>();
			pathSegment.SetPoints(startPoint, endPoint, 0.9f, true);
			return pathSegment;
		}

		private bool ElementWithinRange(Vector2 elementPos, Vector2 range)
		{
			// Both bounds are strict, so an element exactly at range.x or range.y is excluded.
			// Only y is checked.
			return range.x < elementPos.y && range.y > elementPos.y;
		}

		private GameObject SpawnAndPlaceElement(MapElementData data, Vector2 sampleRange, bool isScenery)
		{
			GameObject elementObject = null;
			if (isScenery)
			{
				// Scenery comes from the prefab's pool, while nodes are freshly instantiated.
				elementObject = ResourceBank.Get<GameObject>(this.GetPrefabPath(data)).GetComponent<MapElement>().GetPooledInstance<MapElement>().gameObject;
			}
			else
			{
				elementObject = Instantiate(ResourceBank.Get<GameObject>(GetPrefabPath(data)));
			}

			elementObject.transform.SetParent(isScenery ? this.sceneryParent : this.nodesParent);
			elementObject.transform.localPosition = this.GetRealPosFromDataPos(data.position, sampleRange);
			if (isScenery)
			{
				MapElement mapElement = elementObject.GetComponent<MapElement>();
				this.scenery.Add(mapElement);
				mapElement.Data = data;
			}
			return elementObject;
		}

		// expects position.y to be in range [0,1]
		private Vector3 GetRealPosFromDataPos(Vector2 mapPos, Vector2 sampleRange)
		{
			// Data x 0..1 spans -4.125 to 4.125. Example: (0.5, sampleStart + 0.5) maps to (0,
			// 0.025, 0), the board centre.
			float realX = PHYSICAL_MAP_SIZE.x * mapPos.x - PHYSICAL_MAP_SIZE.x * 0.5f;
			float realZ = PHYSICAL_MAP_SIZE.y * (mapPos.y - sampleRange.x) - PHYSICAL_MAP_SIZE.y * 0.5f;

			return new Vector3(realX, 0.025f, realZ);
		}

		private void ClearMapObjects()
		{
			foreach (GameObject miscObject in this.miscMapObjects)
			{
				Destroy(miscObject);
			}
			this.miscMapObjects.Clear();

			foreach (MapElement sceneryElement in this.scenery)
			{
				sceneryElement.ReturnToPool();
			}
			this.scenery.Clear();

			foreach (MapNode childNode in base.GetComponentsInChildren<MapNode>())
			{
				// DestroyImmediate removes old nodes and paths at once. Destroy would wait until
				// the end of the frame, so the child searches would still find them after the new
				// ones spawn.
				DestroyImmediate(childNode.gameObject);
			}

			foreach (PathSegment childPath in base.GetComponentsInChildren<PathSegment>())
			{
				DestroyImmediate(childPath.gameObject);
			}
		}

		/// <summary>
		/// Subclasses can override this to redirect prefab paths for both scenery and nodes.
		/// </summary>
		protected virtual string GetPrefabPath(MapElementData elementData)
		{
			return elementData.PrefabPath;
		}
	}
}
