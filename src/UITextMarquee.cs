/*
 * Shows a translated label in a PixelText window of maxCharsShown characters and scrolls it by one
 * character on each timer callback when it is longer than that. The component disables itself for
 * English, when PixelText is missing, or for text that fits.
 */
using GBC;
using Sirenix.OdinInspector;
using UnityEngine;

public class UITextMarquee : TimedBehaviour
{
	[ShowIf("initOnStart", true)]
	[SerializeField]
	private string baseText;

	[SerializeField]
	private int maxCharsShown = 12;

	[Header("Marquee")]
	[SerializeField]
	private bool initOnStart = true;

	[SerializeField]
	private PixelText pixelText;

	private string localizedText;

	private string marqueeText;

	private int currentCharIndex;

	private const string SPACER_TEXT = "  ";

	private void Start()
	{
		if (initOnStart)
		{
			SetText(baseText);
		}
	}

	public void SetText(string text)
	{
		if (Localization.CurrentLanguage == Language.English || pixelText == null)
		{
			base.enabled = false;
			return;
		}
		localizedText = Localization.Translate(text);
		pixelText.SetText(localizedText, false);
		if (localizedText.Length > maxCharsShown)
		{
			// Doubling the text with the two-space spacer keeps every window in range. Example: 16
			// characters and a window of 12 give 34 characters, and the largest start index, 17,
			// needs only 29.
			marqueeText = localizedText + "  " + localizedText;
			base.enabled = true;
		}
		else
		{
			base.enabled = false;
		}
	}

	protected override void OnTimerReached()
	{
		if (!string.IsNullOrEmpty(localizedText) && !string.IsNullOrEmpty(marqueeText) && !(pixelText == null))
		{
			currentCharIndex++;
			// The start index cycles through the text length plus the spacer, then returns to 0,
			// where the window shows the same text as at the end of the cycle.
			if (currentCharIndex >= localizedText.Length + "  ".Length)
			{
				currentCharIndex = 0;
			}
			pixelText.SetText(marqueeText.Substring(currentCharIndex, maxCharsShown), false);
		}
	}
}
