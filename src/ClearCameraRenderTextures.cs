/*
 * When disabled, clears the target texture of every camera on this object and its children.
 */
using UnityEngine;

public class ClearCameraRenderTextures : MonoBehaviour
{
	// Methods
	private void OnDisable()
	{
		foreach (Camera camera in this.gameObject.GetComponentsInChildren<Camera>())
		{
			camera.targetTexture = null;
		}
	}
}
