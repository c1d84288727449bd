/*
 * Moves riders along an ordered list of points at moveSpeed, calls each point's
 * OnRiderReachedPoint on arrival, then aims the rider at the following point. Riders join through
 * AddRider. They leave once destroyed or once their Mover is set to something other than this
 * mover, which is how points and spawners detach them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
	public class ConveyorBeltMover : ManagedBehaviour
	{
		[SerializeField] private float moveSpeed;
		[SerializeField] private List<ConveyorBeltRider> riders;
		[SerializeField] private List<ConveyorBeltPoint> points;

		/// <summary>
		/// Riders added during an update wait here until the loop ends. OnRiderReachedPoint can
		/// call AddRider inside the foreach, and changing riders there would throw.
		/// </summary>
		List<ConveyorBeltRider> newRiders = new List<ConveyorBeltRider>();

		public ConveyorBeltPoint StartPoint
		{
			get
			{
				return this.points[0];
			}
		}

		public List<ConveyorBeltRider> Riders
		{
			get
			{
				return this.riders;
			}
		}

		private void Start()
		{
			this.riders.ForEach(delegate(ConveyorBeltRider x)
			{
				x.Mover = this;
			});
		}

		public void AddRider(ConveyorBeltRider rider)
		{
			rider.Mover = this;
			this.newRiders.Add(rider);
		}

		public override void ManagedUpdate()
		{
			// remove old riders
			this.riders.RemoveAll((ConveyorBeltRider x) => x == null || x.Mover != this);

			foreach (ConveyorBeltRider conveyorBeltRider in this.riders)
			{
				if (conveyorBeltRider.NextPoint != null)
				{
					// Each frame a rider steps moveSpeed * deltaTime toward its point; at
					// moveSpeed 2 and 0.02 s per frame that is 0.04 units.
					Vector3 direction = (conveyorBeltRider.NextPoint.transform.position - conveyorBeltRider.transform.position).normalized;
					conveyorBeltRider.transform.position += direction * moveSpeed * Time.deltaTime;
					if (CustomMath.PassedTargetPoint(conveyorBeltRider.transform.position, direction, conveyorBeltRider.NextPoint.transform.position, false, false))
					{
						// Snapping to the point removes any overshoot before the point's handler
						// runs.
						conveyorBeltRider.transform.position = conveyorBeltRider.NextPoint.transform.position;
						conveyorBeltRider.NextPoint.OnRiderReachedPoint(conveyorBeltRider);
						conveyorBeltRider.NextPoint = this.GetNextPoint(conveyorBeltRider.NextPoint);
					}
				}
			}

			this.riders.AddRange(this.newRiders);
			this.newRiders.Clear();
		}

		private ConveyorBeltPoint GetNextPoint(ConveyorBeltPoint point)
		{
			// IndexOf gives -1 for a point not in the list, so this returns points[0]. At the last
			// index, for example 2 of 3 points, it returns null and the rider stops moving.
			int pointIndex = this.points.IndexOf(point);
			if (pointIndex + 1 < this.points.Count)
			{
				return this.points[pointIndex + 1];
			}
			return null;
		}
	}
}
