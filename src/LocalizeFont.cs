/*
 * Swaps a text component's font for the current language's replacement, at Awake or at Start as
 * configured. A TextMeshPro text gets FontReplacementData's replacement for its current font,
 * optionally keeping the mesh material's shader and face color. A legacy UI Text always starts
 * from the font captured in Awake and scales englishFontSize by the replacement's size modifier.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizeFont : MonoBehaviour
{
	public enum ChangeFontTiming
	{
		Awake,
		Start
	}

	/// <summary>
	/// The legacy Text size when there is no replacement, and the base that the replacement's
	/// modifier scales.
	/// </summary>
	[SerializeField] private int englishFontSize = 16;

	[SerializeField] private ChangeFontTiming changeFontTiming;

	[SerializeField] private bool copyMaterialProperties;

	private MeshRenderer meshRenderer;

	private const int DEFAULT_FONT_SIZE = 16;

	private Font originalFont;

	private void Awake()
	{
		Text uiText = GetComponent<Text>();
		if (uiText != null)
		{
			// Captured before any swap, so later language changes look up replacements for the
			// authored font, not the current one.
			originalFont = uiText.font;
		}
		if (changeFontTiming == ChangeFontTiming.Awake)
		{
			TrySetFontForCurrentLanguage();
		}
	}

	private void Start()
	{
		if (changeFontTiming == ChangeFontTiming.Start)
		{
			TrySetFontForCurrentLanguage();
		}
	}

	public void ChangeFontForLanguage(Language language)
	{
		TMP_Text tmpText = GetComponent<TMP_Text>();
		if (tmpText != null)
		{
			Shader shader = null;
			Color color = Color.black;
			if (copyMaterialProperties)
			{
				meshRenderer = GetComponent<MeshRenderer>();
				shader = meshRenderer.sharedMaterial.shader;
				color = meshRenderer.sharedMaterial.GetColor("_FaceColor");
			}
			tmpText.font = Localization.GetLocalizedFont(tmpText.font);
			if (copyMaterialProperties)
			{
				meshRenderer.material.shader = shader;
				meshRenderer.material.SetColor("_FaceColor", color);
			}
		}
		else
		{
			Text uiText = GetComponent<Text>();
			if (uiText != null)
			{
				FontReplacement replacementData = FontReplacementData.GetReplacementData(originalFont, language);
				if (replacementData != null)
				{
					uiText.font = replacementData.Font;
					// Example: 16 × 1.25 rounds to 20.
					uiText.fontSize = Mathf.RoundToInt(englishFontSize * replacementData.FontSizeModifier);
				}
				else
				{
					uiText.font = originalFont;
					uiText.fontSize = englishFontSize;
				}
			}
		}
	}

	private void TrySetFontForCurrentLanguage()
	{
		// Nothing changes when the current language is the enum's zero value, so the authored font
		// stays.
		if (Localization.CurrentLanguage != 0)
		{
			ChangeFontForLanguage(Localization.CurrentLanguage);
		}
	}

	private void OnDestroy()
	{
		if (copyMaterialProperties && meshRenderer != null && meshRenderer.material.GetInstanceID() < 0)
		{
			// Renderer.material creates a per-renderer copy that Unity does not free with the
			// component, so it is destroyed here.
			Destroy(meshRenderer.material);
		}
	}
}
