/*
 * Translates a legacy TextMesh in Awake and again on UpdateLocalization, unless the language is
 * English. Compound pieces are translated, joined and written to the mesh. A multiLine list then
 * overrides with one translated entry per line. Otherwise the mesh text, with the ignoreText
 * substrings removed, is translated and can be uppercased, shrunk and wrapped.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizeRegularTextMesh : MonoBehaviour
{
	[SerializeField]
	private bool forceAllCaps;

	[SerializeField]
	private bool adjustCharacterSize;

	[SerializeField]
	private bool hideTextIfNotEnglish;

	[SerializeField]
	private bool wrapOverflowingText;

	[SerializeField]
	private List<string> ignoreText;

	[SerializeField]
	private List<string> multiLine;

	[SerializeField]
	private List<string> compound;

	private const float CHARACTERSIZE_ADJUST_FACTOR = 0.94f;

	private string originalText;

	private string localizedText;

	private void Awake()
	{
		Localization.Initialize();
		LocalizeTextMesh();
	}

	public void ConfigureForCodeLine()
	{
		adjustCharacterSize = true;
		LocalizationUtils.AdjustCharacterSize(GetComponent<TextMesh>(), originalText, localizedText, CHARACTERSIZE_ADJUST_FACTOR);
	}

	public void UpdateLocalization()
	{
		LocalizeTextMesh();
	}

	private void LocalizeTextMesh()
	{
		if (Localization.CurrentLanguage == Language.English)
		{
			return;
		}
		if (hideTextIfNotEnglish)
		{
			// Clearing the text makes the single-text path below return early, unless compound or
			// multiLine supplies new text.
			GetComponent<TextMesh>().text = "";
		}
		if (compound != null && compound.Count > 0)
		{
			string joinedText = "";
			foreach (string piece in compound)
			{
				joinedText += Localization.Translate(piece);
			}
			GetComponent<TextMesh>().text = joinedText;
		}
		if (multiLine != null && multiLine.Count > 0)
		{
			string multiLineText = "";
			foreach (string line in multiLine)
			{
				// Every entry, including the last, ends with a line break.
				multiLineText = multiLineText + Localization.Translate(line) + "\n";
			}
			GetComponent<TextMesh>().text = multiLineText;
		}
		else
		{
			// This reads back whatever is on the mesh, including compound output or an earlier
			// translation. Translate returns its input unchanged when no row matches.
			originalText = GetComponent<TextMesh>().text;
			if (ignoreText != null)
			{
				foreach (string ignored in ignoreText)
				{
					originalText = originalText.Replace(ignored, "");
				}
			}
			if (string.IsNullOrEmpty(originalText))
			{
				return;
			}
			localizedText = Localization.Translate(originalText);
			if (forceAllCaps)
			{
				localizedText = Localization.ToUpper(localizedText);
			}
			// The size ratio uses the unwrapped lengths; wrapping comes after.
			if (adjustCharacterSize)
			{
				LocalizationUtils.AdjustCharacterSize(GetComponent<TextMesh>(), originalText, localizedText, CHARACTERSIZE_ADJUST_FACTOR);
			}
			if (wrapOverflowingText)
			{
				localizedText = LocalizationUtils.WrapText(originalText, localizedText);
			}
			GetComponent<TextMesh>().text = localizedText;
		}
	}
}
