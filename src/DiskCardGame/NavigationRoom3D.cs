/*
 * Shows or hides a room's objects as the player crosses into or out of its zones. Start subscribes
 * to the Entered action of every zone in the navigation grid. Each room therefore hears every zone
 * entry and checks whether the previous and new zones belong to its own zones list. Crossing in
 * flickers its objects on and crossing out flickers them off. Rooms not marked initialRoom start
 * hidden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class NavigationRoom3D : ManagedBehaviour
	{
		[SerializeField]
		private List<GameObject> objectsActive = new List<GameObject>();

		[SerializeField]
		private List<GameObject> objectsInactive = new List<GameObject>();

		public List<NavigationZone3D> zones;

		[SerializeField]
		private bool initialRoom;

		[SerializeField]
		private string enterSoundId;

		private NavigationZone3D currentZone;

		private void Start()
		{
			NavigationZone[,] zones = NavigationGrid.instance.zones;
			int upperBound = zones.GetUpperBound(0);
			int upperBound2 = zones.GetUpperBound(1);
			for (int i = zones.GetLowerBound(0); i <= upperBound; i++)
			{
				for (int j = zones.GetLowerBound(1); j <= upperBound2; j++)
				{
					// The hard cast throws if a grid cell holds a zone that is not a
					// NavigationZone3D.
					NavigationZone3D zone = (NavigationZone3D)zones[i, j];
					if (zone != null)
					{
						zone.Entered += delegate
						{
							OnZoneEntered(zone);
						};
					}
				}
			}
			if (!initialRoom)
			{
				ExitRoom(null, immediate: true);
			}
		}

		private void OnZoneEntered(NavigationZone3D zone)
		{
			// currentZone starts null, so the first entry into one of this room's zones counts as
			// coming from outside and runs EnterRoom(null).
			bool wasInRoom = zones.Contains(currentZone);
			bool nowInRoom = zones.Contains(zone);
			if (wasInRoom != nowInRoom)
			{
				if (nowInRoom)
				{
					// The room being left is passed along so that objects shared with it stay on
					// through the flicker.
					EnterRoom((!(currentZone == null)) ? currentZone.Room : null);
				}
				else
				{
					ExitRoom((!(zone == null)) ? zone.Room : null);
				}
			}
			currentZone = zone;
		}

		private void EnterRoom(NavigationRoom3D oldRoom, bool immediate = false)
		{
			if (immediate)
			{
				SetObjectsActive(active: true, oldRoom);
				return;
			}
			AudioController.Instance.PlaySound2D(enterSoundId, MixerGroup.ExplorationSFX, 0.25f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall));
			CustomCoroutine.FlickerSequence(delegate
			{
				SetObjectsActive(active: true, oldRoom);
			}, delegate
			{
				SetObjectsActive(active: false, oldRoom);
			});
		}

		private void ExitRoom(NavigationRoom3D newRoom, bool immediate = false)
		{
			if (immediate)
			{
				SetObjectsActive(active: false, newRoom);
			}
			else
			{
				CustomCoroutine.FlickerSequence(delegate
				{
					SetObjectsActive(active: true, newRoom);
				}, delegate
				{
					SetObjectsActive(active: false, newRoom);
				}, startOn: true, endOn: false);
			}
		}

		private void SetObjectsActive(bool active, NavigationRoom3D otherRoom)
		{
			objectsActive.ForEach(delegate(GameObject x)
			{
				// An object also listed in the other room's objectsActive stays on even while this
				// room turns off. Walking between two rooms that share it therefore never hides
				// it.
				x.SetActive(active || (otherRoom != null && otherRoom.objectsActive.Contains(x)));
			});
			objectsInactive.ForEach(delegate(GameObject x)
			{
				// The inactive list is the inverse: these objects show only while the room is off.
				x.SetActive(!active);
			});
		}
	}
}
