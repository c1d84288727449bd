/*
 * Copies a render texture into a readable Texture2D. GetRenderTextureAsync starts a coroutine that
 * switches the render camera on and waits for the end of the frame so that the camera has
 * rendered. It then copies the texture, passes the copy to the callback, and switches the camera
 * off.
 */
using System;
using System.Collections;
using UnityEngine;

public class RenderTextureSnapshotter : ManagedBehaviour
{
	// Serialized Fields
	[SerializeField]
	private Camera renderCamera;

	[SerializeField]
	private RenderTexture renderTexture;

	// Methods
	public static Texture2D CopyRenderTexture(RenderTexture renderTexture, FilterMode filterMode)
	{
		// ReadPixels reads from the active render texture, so that has to be set first; it is
		// still set when the method returns.
		RenderTexture.active = renderTexture;
		Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
		texture2D.filterMode = filterMode;
		texture2D.ReadPixels(new Rect(0f, 0f, (float)renderTexture.width, (float)renderTexture.height), 0, 0);
		// Apply uploads the pixels that were read, so the texture can be used for rendering.
		texture2D.Apply();
		return texture2D;
	}

	public void GetRenderTextureAsync(Action<Texture2D> onCompleteWithResult)
	{
		base.StartCoroutine(WaitThenCopyRenderTexture(onCompleteWithResult));
	}

	public void SetCameraActive(bool active)
	{
		renderCamera.gameObject.SetActive(active);
	}

	private IEnumerator WaitThenCopyRenderTexture(Action<Texture2D> onCompleteWithResult)
	{
		SetCameraActive(true);
		// Reading before the end of the frame could capture the texture before the newly active
		// camera has drawn into it.
		yield return new WaitForEndOfFrame();
		Texture2D texture2D = CopyRenderTexture(renderTexture, FilterMode.Bilinear);
		onCompleteWithResult(texture2D);
		SetCameraActive(false);
	}
}
