/*
 * In Awake, sets the renderer's main texture to an alternate texture when the current language
 * matches the configured one. With swapIfNot set, it swaps when the language does not match.
 */
using UnityEngine;

public class SwapTextureIfLanguage : MonoBehaviour
{
	[SerializeField]
	private Language language;

	[SerializeField]
	private bool swapIfNot;

	[SerializeField]
	private Texture alternateTexture;

	private void Awake()
	{
		if (swapIfNot)
		{
			if (Localization.CurrentLanguage != language)
			{
				SetAlternateTexture();
			}
		}
		else if (Localization.CurrentLanguage == language)
		{
			SetAlternateTexture();
		}
	}

	private void SetAlternateTexture()
	{
		// Renderer.material works on a per-renderer copy, so other renderers sharing the material
		// keep their texture.
		GetComponent<Renderer>().material.mainTexture = alternateTexture;
	}
}
