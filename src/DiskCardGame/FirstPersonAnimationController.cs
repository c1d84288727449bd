/*
 * Spawns a first-person animation prefab by name from the resource bank and parents it to the
 * pixel camera with zero local offset and rotation. It can also pass the animation's keyframe
 * indices to a caller's callback. PlayOneShotAnimation wraps the spawn and destroys the object
 * after five seconds. SpawnFirstPersonAnimation leaves the object's lifetime to the caller.
 */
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

		public GameObject PlayOneShotAnimation(string prefabName, Action<int> keyframesCallback = null)
		{
			GameObject animationObject = SpawnFirstPersonAnimation(prefabName, keyframesCallback);
			UnityEngine.Object.Destroy(animationObject, DESTROY_ANIM_TIME);
			return animationObject;
		}

		public GameObject SpawnFirstPersonAnimation(string prefabName, Action<int> keyframesCallback = null)
		{
			GameObject animationObject = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/FirstPersonAnimations/" + prefabName));
			animationObject.transform.SetParent(pixelCamera.transform);
			animationObject.transform.localPosition = Vector3.zero;
			animationObject.transform.localRotation = Quaternion.identity;
			if (keyframesCallback != null)
			{
				// The callback is attached only if some child has a FirstPersonAnimatorObject;
				// otherwise it is dropped without any error.
				FirstPersonAnimatorObject animatorObject = animationObject.GetComponentInChildren<FirstPersonAnimatorObject>();
				if (animatorObject != null)
				{
					animatorObject.KeyframeCallback += keyframesCallback;
				}
			}
			return animationObject;
		}
	}
}
