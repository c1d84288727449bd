/*
 * Condition that holds only in the first-person 3D game state while the player's saved world id,
 * lowercased, contains zoneId.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
	public class ActiveIfHoloMapZone : ActiveIfCondition
	{
		[SerializeField]
		private string zoneId;

		protected override bool ConditionIsMet()
		{
			if (GameFlowManager.Instance != null && GameFlowManager.Instance.CurrentGameState == GameState.FirstPerson3D && Part3SaveData.Data.playerPos.worldId.ToLower().Contains(zoneId))
			{
				return true;
			}
			return false;
		}
	}
}
