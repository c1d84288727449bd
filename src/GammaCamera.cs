/*
 * Persistent singleton post-process volume whose weight follows the gamma option, read at startup
 * as gamma / 6.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class GammaCamera : ManagedBehaviour
{
	private void Awake()
	{
		if (GammaCamera.instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		GammaCamera.instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		this.SetGamma((float)GameOptions.Options.gamma / 6f);
	}

	public void SetGamma(float normalizedValue)
	{
		// A value of zero or less deactivates the object. For example, gamma 3 gives a weight of
		// 0.5 and the object stays active.
		base.gameObject.SetActive(normalizedValue > 0f);
		this.volume.weight = normalizedValue;
	}

	[SerializeField]
	private PostProcessVolume volume;

	public static GammaCamera instance;
}
