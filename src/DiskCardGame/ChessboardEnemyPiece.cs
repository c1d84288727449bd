/*
 * An enemy chess piece that sits on a grid node, carries the card battle it starts, and moves one
 * cell per turn toward a goal cell set by the enemy manager. Start places it at its serialized
 * cell, claims that node and builds the battle data. MoveTowardGoal closes the X gap first and
 * only then the Y gap. A move clears the old node's occupant, updates the grid position at once,
 * animates, then claims the new node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class ChessboardEnemyPiece : ChessboardPiece
	{
		public int GoalPosX { get; set; }

		public int GoalPosY { get; set; }

		/// <summary>
		/// GridX and GridY follow the piece as it moves, while the serialized gridXPos and gridYPos
		/// stay at the starting cell.
		/// </summary>
		public int GridX { get; private set; }

		public int GridY { get; private set; }

		private void Start()
		{
			this.GridX = this.gridXPos;
			this.GridY = this.gridYPos;
			base.transform.position = ChessboardNavGrid.instance.zones[this.GridX, this.GridY].transform.position;
			ChessboardNavGrid.instance.zones[this.GridX, this.GridY].GetComponent<ChessboardMapNode>().OccupyingPiece = this;
			base.NodeData = this.CreateCardBattleData();
		}

		public override void OnPlayerInteracted()
		{
			Singleton<ChessboardEnemyManager>.Instance.StartCombatWithEnemy(this, true);
		}

		public IEnumerator MoveTowardGoal()
		{
			int moveX = 0;
			int moveY = 0;
			// Example: from (1,2) with goal (3,4), the piece steps to (2,2), (3,2), (3,3), then
			// (3,4). Once at the goal, neither branch fires and it stays put.
			if (this.GridX != this.GoalPosX)
			{
				if (this.GridX < this.GoalPosX)
				{
					moveX = 1;
				}
				else
				{
					moveX = -1;
				}
			}
			else if (this.GridY != this.GoalPosY)
			{
				if (this.GridY < this.GoalPosY)
				{
					moveY = 1;
				}
				else
				{
					moveY = -1;
				}
			}
			if (moveX != 0 || moveY != 0)
			{
				// Only on a step with Y increasing, and when Random.value is above 0.33 (about two
				// thirds of the time), the opponent plays a gesture first.
				if (moveY == 1 && UnityEngine.Random.value > 0.33f)
				{
					Singleton<OpponentAnimationController>.Instance.SetHeadTrigger("armgesture_1");
					yield return new WaitForSeconds(0.2f);
				}
				yield return this.MoveToPosition(this.GridX + moveX, this.GridY + moveY);
			}
			yield break;
		}

		private IEnumerator MoveToPosition(int gridX, int gridY)
		{
			ChessboardNavGrid.instance.zones[this.GridX, this.GridY].GetComponent<ChessboardMapNode>().OccupyingPiece = null;
			this.GridX = gridX;
			this.GridY = gridY;
			NavigationZone newZone = ChessboardNavGrid.instance.zones[gridX, gridY];
			base.TurnToFacePoint(newZone.transform.position, 0.1f);
			yield return new WaitForSeconds(0.25f);
			yield return base.MoveToPoint(newZone.transform.position, true);
			newZone.GetComponent<ChessboardMapNode>().OccupyingPiece = this;
			yield break;
		}

		private CardBattleNodeData CreateCardBattleData()
		{
			CardBattleNodeData cardBattleNodeData = new CardBattleNodeData();
			cardBattleNodeData.blueprint = this.blueprint;
			cardBattleNodeData.specialBattleId = this.specialEncounterId;
			EncounterData.StartCondition startCondition = new EncounterData.StartCondition
			{
				cardsInPlayerSlots = new CardInfo[4],
				cardsInOpponentSlots = new CardInfo[4]
			};
			// Each terrain array replaces its empty four-slot row only when it is non-null and
			// non-empty. Otherwise that side starts with four null slots.
			if (this.playerTerrain != null || this.opponentTerrain != null)
			{
				if (this.playerTerrain != null && this.playerTerrain.Length != 0)
				{
					startCondition.cardsInPlayerSlots = this.playerTerrain;
				}
				if (this.opponentTerrain != null && this.opponentTerrain.Length != 0)
				{
					startCondition.cardsInOpponentSlots = this.opponentTerrain;
				}
			}
			cardBattleNodeData.PredefinedStartConditions = new List<EncounterData.StartCondition>
			{
				startCondition
			};
			return cardBattleNodeData;
		}

		[Header("Encounter Params")]
		[SerializeField]
		private EncounterBlueprintData blueprint;

		[SerializeField]
		private string specialEncounterId;

		[SerializeField]
		private CardInfo[] playerTerrain;

		[SerializeField]
		private CardInfo[] opponentTerrain;
	}
}
