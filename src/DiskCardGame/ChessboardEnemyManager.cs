/*
 * Runs the chessboard enemies after each player move. If any live enemy is next to the player's
 * active node, a battle starts with that enemy. Otherwise one enemy, chosen in round-robin order,
 * steps toward its goal. Starting a battle takes the enemy out of the save, the list and its node,
 * and turns off node input. A knock animation plays before the switch to card battle.
 * StartingCombat stays true during that sequence so arrival code knows not to re-enable nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class ChessboardEnemyManager : Singleton<ChessboardEnemyManager>
	{
		public bool StartingCombat { get; private set; }

		private void Start()
		{
			this.InitializeEnemyGoals();
		}

		public IEnumerator MoveOpponentPieces()
		{
			// Pieces hidden by UpdateSaveState are pruned here, so they neither start combat nor
			// take turns.
			this.enemyPieces.RemoveAll((ChessboardEnemyPiece x) => !x.gameObject.activeInHierarchy);
			if (this.enemyPieces.Count > 0)
			{
				foreach (ChessboardEnemyPiece piece in this.enemyPieces)
				{
					if (ChessboardNavGrid.instance.GetAdjacentZones(piece.GridX, piece.GridY).Find((NavigationZone x) => x.GetComponent<MapNode>() == Singleton<MapNodeManager>.Instance.ActiveNode) != null)
					{
						this.StartCombatWithEnemy(piece, false);
						// Leaving right away means the foreach never enumerates the list again
						// after StartCombatWithEnemy has removed the enemy from it.
						yield break;
					}
				}
				// The index is advanced before use. With two pieces, the first move uses index 1,
				// then 0, then 1, and so on.
				this.currentPieceIndex++;
				if (this.currentPieceIndex >= this.enemyPieces.Count)
				{
					this.currentPieceIndex = 0;
				}
				yield return this.enemyPieces[this.currentPieceIndex].MoveTowardGoal();
			}
			yield break;
		}

		public void StartCombatWithEnemy(ChessboardEnemyPiece enemy, bool playerStarted)
		{
			GrimoraSaveData.Data.removedPieces.Add(enemy.SaveId);
			this.enemyPieces.Remove(enemy);
			enemy.MapNode.OccupyingPiece = null;
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			base.StartCoroutine(this.StartCombatSequence(enemy, playerStarted));
		}

		private IEnumerator StartCombatSequence(ChessboardEnemyPiece enemy, bool playerStarted)
		{
			this.StartingCombat = true;
			yield return this.KnockPiecesTogether(PlayerMarker.Instance, enemy, playerStarted ? 0.1f : 0.5f);
			yield return new WaitForSeconds(0.75f);
			Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.CardBattle, enemy.NodeData);
			this.StartingCombat = false;
			yield break;
		}

		private IEnumerator KnockPiecesTogether(AnimatedGameMapMarker piece1, AnimatedGameMapMarker piece2, float postTurnWait = 0.1f)
		{
			piece1.TurnToFacePoint(piece2.transform.position, 0.1f);
			piece2.TurnToFacePoint(piece1.transform.position, 0.1f);
			yield return new WaitForSeconds(postTurnWait);
			piece1.Anim.Play("knock against", 0, 0f);
			piece2.Anim.Play("knock against", 0, 0f);
			yield break;
		}

		private void InitializeEnemyGoals()
		{
			// This needs at least two entries in enemyPieces. The goal cells are fixed at (3,4)
			// and (5,4).
			this.enemyPieces[0].GoalPosX = 3;
			this.enemyPieces[0].GoalPosY = 4;
			this.enemyPieces[1].GoalPosX = 5;
			this.enemyPieces[1].GoalPosY = 4;
		}

		[SerializeField]
		private List<ChessboardEnemyPiece> enemyPieces = new List<ChessboardEnemyPiece>();

		private int currentPieceIndex;
	}
}
