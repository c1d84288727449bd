/*
 * A chessboard navigation grid, reachable through a static instance set in Awake, that limits
 * input to the nodes next to the player's active node.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	public class ChessboardNavGrid : NavigationGrid
	{
		private void Awake()
		{
			ChessboardNavGrid.instance = this;
		}

		public void SetPlayerAdjacentNodesActive()
		{
			// The node list is rebuilt from the children each call. Every node is then made
			// non-interactive before up to four neighbours are re-enabled, and directions with no
			// zone are skipped.
			Singleton<MapNodeManager>.Instance.nodes = new List<MapNode>(base.transform.GetComponentsInChildren<MapNode>());
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			NavigationZone activeZone = Singleton<MapNodeManager>.Instance.ActiveNode.GetComponent<NavigationZone>();
			for (int i = 0; i < 4; i++)
			{
				NavigationZone zoneInDirection = base.GetZoneInDirection((LookDirection)i, activeZone);
				if (zoneInDirection != null)
				{
					zoneInDirection.GetComponent<MapNode>().SetActive(true);
				}
			}
		}

		public static ChessboardNavGrid instance;

		[Sirenix.OdinInspector.TitleAttribute("Chessboard", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private GameObject zonePrefab;

		[SerializeField]
		private Vector2 zoneSpacing;

		[SerializeField]
		private Vector2 zoneAnchor;
	}
}
