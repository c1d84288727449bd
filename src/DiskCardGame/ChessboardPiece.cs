/*
 * The base for board pieces. It holds the node data handed to game flow, a save ID and a starting
 * grid cell, and it deactivates itself when its save ID is in the removed list.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class ChessboardPiece : AnimatedGameMapMarker
	{
		public NodeData NodeData { get; protected set; }

		public int SaveId
		{
			get
			{
				return this.saveId;
			}
		}

		public ChessboardMapNode MapNode
		{
			get
			{
				return ChessboardNavGrid.instance.zones[this.gridXPos, this.gridYPos].GetComponent<ChessboardMapNode>();
			}
		}

		public void UpdateSaveState()
		{
			if (GrimoraSaveData.Data.removedPieces.Contains(this.saveId))
			{
				base.gameObject.SetActive(false);
				// Also clears the occupant of its starting node.
				this.MapNode.OccupyingPiece = null;
				return;
			}
			base.gameObject.SetActive(true);
		}

		public virtual void OnPlayerInteracted()
		{
		}

		[SerializeField]
		protected int gridXPos;

		[SerializeField]
		protected int gridYPos;

		[SerializeField]
		protected int saveId;
	}
}
