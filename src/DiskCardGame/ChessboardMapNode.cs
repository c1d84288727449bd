/*
 * A chessboard grid node that can hold a piece and can be taken off the board by a blocker. On
 * arrival it saves the player's grid cell and lets the enemies take their turn. Selecting a node
 * that holds a visible piece interacts with the piece instead of moving there.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ChessboardMapNode : MapNode
	{
		public ChessboardPiece OccupyingPiece { get; set; }

		private void Start()
		{
			this.Data = new NodeData();
		}

		public void BlockWithPiece(ChessboardBlockerPiece blockerPiece)
		{
			blockerPiece.transform.position = base.transform.position + this.BLOCKER_PLACEMENT_OFFSET;
			base.gameObject.SetActive(false);
		}

		public override IEnumerator OnArriveAtNode()
		{
			Singleton<MapNodeManager>.Instance.ActiveNode = this;
			GrimoraSaveData.Data.gridX = ChessboardNavGrid.instance.GetZoneXY(base.GetComponent<NavigationZone>())[0];
			GrimoraSaveData.Data.gridY = ChessboardNavGrid.instance.GetZoneXY(base.GetComponent<NavigationZone>())[1];
			yield return Singleton<ChessboardEnemyManager>.Instance.MoveOpponentPieces();
			// While a battle is starting, node input stays off instead of the neighbours being
			// re-enabled.
			if (!Singleton<ChessboardEnemyManager>.Instance.StartingCombat)
			{
				ChessboardNavGrid.instance.SetPlayerAdjacentNodesActive();
			}
			yield break;
		}

		protected override void OnCursorSelectEnd()
		{
			if (this.OccupyingPiece != null && this.OccupyingPiece.gameObject.activeInHierarchy)
			{
				this.OccupyingPiece.OnPlayerInteracted();
				return;
			}
			base.OnCursorSelectEnd();
		}

		private readonly Vector3 BLOCKER_PLACEMENT_OFFSET = new Vector3(0f, -0.05f, 0f);
	}
}
