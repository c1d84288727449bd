/*
 * Base hooks for per-area scripted sequences; subclasses override entry, pre-entry and waypoint
 * coroutines, which do nothing by default.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloAreaSpecialSequencer : ManagedBehaviour
	{
		public virtual bool SaveAfterWaypoint => true;

		public virtual void OnAreaEntered(){}

		public virtual IEnumerator PreEnteredSequence()
		{
			yield break;
		}

		public virtual IEnumerator OnWaypointReached()
		{
			yield break;
		}
	}
}
