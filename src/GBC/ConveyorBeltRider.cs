/*
 * Object carried by a ConveyorBeltMover. Riders placed in the scene head for initialDestination,
 * while Initialize activates a rider, places it and registers it with a mover.
 */
using UnityEngine;

namespace GBC
{
	public class ConveyorBeltRider : ManagedBehaviour
	{
		[SerializeField] private ConveyorBeltPoint initialDestination;
		public ConveyorBeltMover Mover { get; set; }
		public ConveyorBeltPoint NextPoint { get; set; }
		private void Awake()
		{
			this.NextPoint = this.initialDestination;
		}

		public void Initialize(ConveyorBeltMover mover, ConveyorBeltPoint firstPoint, Vector2 position)
		{
			gameObject.SetActive(true);
			NextPoint = firstPoint;
			transform.position = position;
			mover.AddRider(this);
		}
	}
}
