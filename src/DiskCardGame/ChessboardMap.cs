/*
 * The chessboard's own show and hide sequences for the game map. Unrolling marks a story event,
 * hides all pieces, plays the enter animation and sets the active node from the saved grid cell.
 * It then fades fog in, enables the nodes next to the player and moves the player marker there.
 * Next, each piece's saved removal state is applied and the remaining pieces are shown one by one,
 * with an introductory dialogue the first time. Rerolling hides the visible pieces and the marker,
 * fades fog out and plays the exit animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class ChessboardMap : GameMap
	{
		protected override IEnumerator UnrollingSequence(float unrollSpeed)
		{
			StoryEventsData.SetEventCompleted(StoryEvent.GrimoraReachedTable, false, true);
			this.pieces.ForEach(delegate(ChessboardPiece x)
			{
				x.gameObject.SetActive(false);
			});
			this.mapAnim.Play("enter", 0, 0f);
			yield return new WaitForSeconds(0.25f);
			this.dynamicElementsParent.gameObject.SetActive(true);
			// ActiveNode must be set first, because SetPlayerAdjacentNodesActive and the marker
			// placement below both read it.
			Singleton<MapNodeManager>.Instance.ActiveNode = this.navGrid.zones[GrimoraSaveData.Data.gridX, GrimoraSaveData.Data.gridY].GetComponent<MapNode>();
			Singleton<TableVisualEffectsManager>.Instance.SetFogPlaneShown(true);
			Singleton<CameraEffects>.Instance.SetFogEnabled(true);
			Singleton<CameraEffects>.Instance.SetFogAlpha(0f);
			Singleton<CameraEffects>.Instance.TweenFogAlpha(0.6f, 1f);
			ChessboardNavGrid.instance.SetPlayerAdjacentNodesActive();
			PlayerMarker.Instance.transform.position = Singleton<MapNodeManager>.Instance.ActiveNode.transform.position;
			this.pieces.ForEach(delegate(ChessboardPiece x)
			{
				// UpdateSaveState deactivates removed pieces, so the activeInHierarchy check below
				// shows only pieces still on the board.
				x.UpdateSaveState();
				x.Hide(true);
			});
			yield return new WaitForSeconds(0.05f);
			foreach (ChessboardPiece chessboardPiece in this.pieces)
			{
				if (chessboardPiece.gameObject.activeInHierarchy)
				{
					chessboardPiece.Show();
					yield return new WaitForSeconds(0.025f);
				}
			}
			if (!DialogueEventsData.EventIsPlayed(ChessboardMap.CHESSBOARD_DIALOGUE_ID))
			{
				yield return new WaitForSeconds(0.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(ChessboardMap.CHESSBOARD_DIALOGUE_ID, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			yield break;
		}

		protected override IEnumerator RerollingSequence()
		{
			foreach (ChessboardPiece chessboardPiece in this.pieces)
			{
				if (chessboardPiece.gameObject.activeInHierarchy)
				{
					chessboardPiece.Hide(false);
					yield return new WaitForSeconds(0.005f);
				}
			}
			PlayerMarker.Instance.Hide(false);
			Singleton<CameraEffects>.Instance.TweenFogAlpha(0f, 0.15f);
			yield return new WaitForSeconds(0.15f);
			Singleton<TableVisualEffectsManager>.Instance.SetFogPlaneShown(false);
			Singleton<CameraEffects>.Instance.SetFogEnabled(false);
			this.mapAnim.Play("exit", 0, 0f);
			this.dynamicElementsParent.gameObject.SetActive(false);
			yield break;
		}

		protected override void OnHideMapImmediate()
		{
			// A normalized time of 1 jumps straight to the last frame of the exit animation.
			this.mapAnim.Play("exit", 0, 1f);
		}

		[SerializeField]
		private NavigationGrid navGrid;

		[SerializeField]
		private List<ChessboardPiece> pieces;

		private const string CHESSBOARD_DIALOGUE_ID = "FinaleGrimoraMapShown";
	}
}
