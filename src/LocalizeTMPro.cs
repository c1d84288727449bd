/*
 * Captures a TMP text's authored content as the English source in Awake and replaces it with its
 * translation. For text changed at runtime, SetEnglishText must run before Localize.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class LocalizeTMPro : MonoBehaviour
{
	private string englishText;

	private TMP_Text text;

	private void Awake()
	{
		text = GetComponent<TMP_Text>();
		// The source must be captured before Localize overwrites the text.
		SetEnglishText();
		Localize();
	}

	public void SetEnglishText()
	{
		if (text != null)
		{
			englishText = text.text;
		}
	}

	public void Localize()
	{
		if (!string.IsNullOrEmpty(englishText) && text != null)
		{
			text.SetText(Localization.Translate(englishText));
		}
	}
}
