/*
 * Marks directions of this area as cleared once battles in other areas are cleared. Each
 * configured entry names another area by prefab, grid position and direction. On entry, that
 * area's saved state is looked up and, if its direction is cleared, the linked direction of this
 * area is added to this area's saved cleared list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class DependentBattleNodeAreaSequencer : HoloAreaSpecialSequencer
	{
		public override void OnAreaEntered()
		{
			Part3SaveData.MapAreaStateData saveData = base.GetComponent<HoloMapArea>().SaveData;
			using (List<DependentBattleNodeAreaSequencer.DependentBattle>.Enumerator enumerator = this.dependentBattles.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DependentBattleNodeAreaSequencer.DependentBattle b = enumerator.Current;
					// The save id is built the way instantiated areas are named, prefab name plus
					// "(Clone)", with the grid coordinates. Find returns null if that area has no
					// saved state yet.
					Part3SaveData.MapAreaStateData mapAreaStateData = Part3SaveData.Data.areaData.Find((Part3SaveData.MapAreaStateData x) => x.id == HoloMapArea.GetAreaSaveId(b.dependentAreaPrefab.name + "(Clone)", b.dependentAreaX, b.dependentAreaY));
					if (mapAreaStateData != null)
					{
						// Example: the other area at (2,3) has North cleared, so this area gets
						// directionToClear, say East, added. The Contains check stops East from
						// being added twice on later entries.
						if (mapAreaStateData.clearedDirections.Contains(b.dependentAreaDirection) && !saveData.clearedDirections.Contains(b.directionToClear))
						{
							saveData.clearedDirections.Add(b.directionToClear);
						}
					}
				}
			}
		}

		[SerializeField]
		private List<DependentBattleNodeAreaSequencer.DependentBattle> dependentBattles;

		/// <summary>
		/// One link: when the other area's dependentAreaDirection is cleared, this area's
		/// directionToClear counts as cleared too.
		/// </summary>
		[Serializable]
		public class DependentBattle
		{
			public GameObject dependentAreaPrefab;

			public int dependentAreaX;

			public int dependentAreaY;

			public LookDirection dependentAreaDirection;

			public LookDirection directionToClear;
		}
	}
}
