/*
 * Belt end that passes each rider to nextSpawner's queue for reuse, or destroys it when no spawner
 * is set.
 */
using System;
using UnityEngine;

namespace GBC
{
	public class EndPoint : ConveyorBeltPoint
	{
		[SerializeField] private ConveyorBeltSpawner nextSpawner;

		public override void OnRiderReachedPoint(ConveyorBeltRider rider)
		{
			if (this.nextSpawner != null)
			{
				this.nextSpawner.QueueRider(rider);
				return;
			}
			UnityEngine.Object.Destroy(rider.gameObject);
		}
	}
}
