using UnityEngine;

namespace GBC
{
	/// <summary>
	/// Base point with no arrival behaviour; subclasses override OnRiderReachedPoint.
	/// </summary>
	public class ConveyorBeltPoint : ManagedBehaviour
	{
		public virtual void OnRiderReachedPoint(ConveyorBeltRider rider)
		{
		}
	}
}
