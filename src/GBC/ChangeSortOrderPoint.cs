/*
 * Belt waypoint that sets each arriving rider's sprite sortingOrder to newSortOrder from then on.
 */
using UnityEngine;

namespace GBC
{
	public class ChangeSortOrderPoint : ConveyorBeltPoint
	{
		[SerializeField] private int newSortOrder;

		public override void OnRiderReachedPoint(ConveyorBeltRider rider)
		{
			rider.GetComponent<SpriteRenderer>().sortingOrder = newSortOrder;
		}
	}
}
