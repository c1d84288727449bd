/*
 * A chest piece on the chessboard. When the player selects it, it records itself as removed, plays
 * the knock and open animations while the view is locked, then passes a card-choice node to the
 * game flow.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ChessboardChestPiece : ChessboardPiece
	{
		private void Start()
		{
			base.NodeData = new CardChoicesNodeData();
			ChessboardNavGrid.instance.zones[this.gridXPos, this.gridYPos].GetComponent<ChessboardMapNode>().OccupyingPiece = this;
		}

		public override void OnPlayerInteracted()
		{
			base.StartCoroutine(this.OpenSequence());
		}

		private IEnumerator OpenSequence()
		{
			// It is added to the removed list first, so later loads hide it through
			// UpdateSaveState.
			GrimoraSaveData.Data.removedPieces.Add(this.saveId);
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			PlayerMarker.Instance.Anim.Play("knock against", 0, 0f);
			yield return new WaitForSeconds(0.05f);
			this.anim.Play("open", 0, 0f);
			yield return new WaitForSeconds(0.25f);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.SpecialCardSequence, this.NodeData);
			yield break;
		}
	}
}
