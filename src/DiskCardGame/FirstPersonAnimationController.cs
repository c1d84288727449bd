using System;
using UnityEngine;

namespace DiskCardGame
{
	public class FirstPersonAnimationController : ManagedBehaviour
	{
		[SerializeField]
		private Camera pixelCamera;

		private const string FIRST_PERSON_ANIMATIONS_PATH = "Prefabs/FirstPersonAnimations/";

		private const float DESTROY_ANIM_TIME = 5f;

		/// <summary>
		/// The object is destroyed after a fixed 5 s, however long its animation runs.
		/// </summary>
		public GameObject PlayOneShotAnimation(string prefabName, Action<int> keyframesCallback = null)
		{
			GameObject gameObject = SpawnFirstPersonAnimation(prefabName, keyframesCallback);
			UnityEngine.Object.Destroy(gameObject, 5f);
			return gameObject;
		}

		public GameObject SpawnFirstPersonAnimation(string prefabName, Action<int> keyframesCallback = null)
		{
			// Pinned to the pixel camera at zero local offset and rotation, so it moves with the
			// view.
			GameObject gameObject = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/FirstPersonAnimations/" + prefabName));
			gameObject.transform.SetParent(pixelCamera.transform);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			if (keyframesCallback != null)
			{
				FirstPersonAnimatorObject componentInChildren = gameObject.GetComponentInChildren<FirstPersonAnimatorObject>();
				if (componentInChildren != null)
				{
					// Adds to any existing handlers. Only the first FirstPersonAnimatorObject
					// found gets it, and it is dropped if there is none.
					componentInChildren.KeyframeCallback = (Action<int>)Delegate.Combine(componentInChildren.KeyframeCallback, keyframesCallback);
				}
			}
			return gameObject;
		}
	}
}
