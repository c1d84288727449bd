/*
 * Debug helper: while debug keys are enabled and backquote is held, pressing 1 or 2 toggles the
 * perspective or orthographic UI camera on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame
{
	public class DebugToggleUICams : ManagedBehaviour
	{
		[SerializeField]
		private Camera perspectiveUICam;

		[SerializeField]
		private Camera orthoUICam;

		public override void ManagedUpdate()
		{
			if (ScriptDefines.DEBUG_KEYS_ENABLED)
			{
				if (Input.GetKey(KeyCode.BackQuote))
				{
					if (Input.GetKeyDown(KeyCode.Alpha1))
					{
						perspectiveUICam.enabled = !perspectiveUICam.enabled;
					}

					if (Input.GetKeyDown(KeyCode.Alpha2))
					{
						orthoUICam.enabled = !orthoUICam.enabled;
					}
				}
			}
		}
	}
}
