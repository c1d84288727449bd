/*
 * Draws a three-point line between two transforms through their midpoint, refreshed on every
 * managed update. It collapses the line when either endpoint is missing or inactive.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class HoloLineSegment : ManagedBehaviour
	{
		[SerializeField]
		private LineRenderer line;

		[SerializeField]
		private Transform point1;

		[SerializeField]
		private Transform point2;

		private Vector3[] linePositions = new Vector3[3];

		private void UpdateLine()
		{
			if (this.line != null && this.point1 != null && this.point2 != null && this.point1.gameObject.activeInHierarchy && this.point2.gameObject.activeInHierarchy)
			{
				this.linePositions[0] = this.point1.position;
				this.linePositions[1] = CustomMath.MidPoint(this.point1.position, this.point2.position);
				this.linePositions[2] = this.point2.position;
				this.line.SetPositions(this.linePositions);
				return;
			}
			// All three points at zero give a line of no length, which hides it without disabling
			// the renderer.
			this.linePositions[0] = (this.linePositions[1] = (this.linePositions[2] = Vector3.zero));
			this.line.SetPositions(this.linePositions);
		}

		public override void ManagedUpdate()
		{
			this.UpdateLine();
		}
	}
}
