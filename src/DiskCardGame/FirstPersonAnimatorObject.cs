/*
 * Stores the keyframe callback set from outside and invokes it with the index passed to
 * OnCallbackKeyframe, doing nothing when no callback is set.
 */
using System;

namespace DiskCardGame
{
	public class FirstPersonAnimatorObject : ManagedBehaviour
	{
		public Action<int> KeyframeCallback { get; set; }

		private void OnCallbackKeyframe(int keyframeIndex)
		{
			if (KeyframeCallback != null)
			{
				KeyframeCallback(keyframeIndex);
			}
		}
	}
}
