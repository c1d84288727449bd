/*
 * In first-person mode, each managed update shows activeObject only while the player's current
 * zone is one of the listed zones. In other game states it is left untouched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class SetActiveInNavZones : ManagedBehaviour
	{
		[SerializeField]
		private GameObject activeObject;

		[SerializeField]
		private List<NavigationZone> navigationZones;

		public override void ManagedUpdate()
		{
			if (Singleton<GameFlowManager>.Instance.CurrentGameState == GameState.FirstPerson3D)
			{
				activeObject.SetActive(navigationZones.Contains(Singleton<FirstPersonController>.Instance.CurrentZone as NavigationZone));
			}
		}
	}
}
