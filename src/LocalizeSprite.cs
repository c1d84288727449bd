/*
 * In Start, when the game is not in English, shows TextMeshPro overlays and switches the sprite to
 * a text-free version. It skips both steps when every overlay has a LocalizeTMPro and translates
 * to its own text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LocalizeSprite : MonoBehaviour
{
	[SerializeField]
	private Sprite noTextSprite;

	[SerializeField]
	private List<TextMeshPro> nonEnglishText;

	private void Start()
	{
		if (!TranslationIsTheSameAsEnglish())
		{
			foreach (TextMeshPro overlay in nonEnglishText)
			{
				if (overlay != null)
				{
					overlay.gameObject.SetActive(Localization.CurrentLanguage != Language.English);
				}
			}
			// The sprite swap applies to any language except the enum's zero value.
			if (Localization.CurrentLanguage != 0)
			{
				GetComponent<SpriteRenderer>().sprite = noTextSprite;
			}
		}
	}

	private bool TranslationIsTheSameAsEnglish()
	{
		// An empty or missing list counts as different, so the swap goes ahead.
		if (nonEnglishText == null || nonEnglishText.Count == 0)
		{
			return false;
		}
		foreach (TextMeshPro overlay in nonEnglishText)
		{
			LocalizeTMPro localizer = overlay != null ? overlay.GetComponent<LocalizeTMPro>() : null;
			if (overlay == null || localizer == null)
			{
				return false;
			}
			// One overlay whose text translates differently is enough to return false.
			if (Localization.Translate(overlay.text) != overlay.text)
			{
				return false;
			}
		}
		return true;
	}
}
