/*
 * Shows the pickup cursor only while a selection handler is subscribed, and stops the Rigidbody
 * when the cursor enters.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class EyeballInteractable : MainInputInteractable
	{
		public override CursorType CursorType
		{
			get
			{
				if (this.CursorSelectStarted != null)
				{
					return CursorType.Pickup;
				}
				return CursorType.Default;
			}
		}

		protected override void OnCursorEnter()
		{
			base.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
	}
}
