/*
 * Wraps a UI Text with helpers to set, color and clear it, switch fonts, and read back how it was
 * laid out. When asked, SetText runs dialogue-code parsing: color codes recolor the following
 * characters, and prefab codes spawn objects that Clear later destroys. The layout queries force a
 * canvas update first, so they describe text set earlier in the same frame.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using UnityEngine.UI;

namespace GBC;

public class PixelText : ManagedBehaviour
{
	private List<GameObject> additiveObjects = new List<GameObject>();

	private Color defaultColor;

	[SerializeField]
	private Text mainText;

	[SerializeField]
	private Font defaultFont;

	[SerializeField]
	private Font smallFont;

	public string Text => mainText.text;

	public Color DefaultColor
	{
		set
		{
			defaultColor = value;
		}
	}

	private void Awake()
	{
		defaultColor = GameColors.Instance.nearBlack;
	}

	public void SetText(string text, bool parseDialogueCodes = false)
	{
		string shownText = text;
		if (parseDialogueCodes)
		{
			shownText = ConvertCodes(text);
		}
		mainText.text = shownText;
	}

	public void SetColor(Color c)
	{
		mainText.color = c;
	}

	public void SetShown(bool shown)
	{
		gameObject.SetActive(shown);
	}

	public void SetSortingOrder(int order)
	{
		GetComponent<Canvas>().sortingOrder = order;
	}

	public void Clear()
	{
		SetText("");
		// Destroys the prefab instances spawned by ConvertCodes, so they don't outlive the text
		// that placed them.
		additiveObjects.ForEach(delegate(GameObject x)
		{
			Object.Destroy(x);
		});
		additiveObjects.Clear();
	}

	public int GetNumRenderedLines()
	{
		Canvas.ForceUpdateCanvases();
		return mainText.cachedTextGenerator.lineCount;
	}

	public string[] GetRenderedLineText()
	{
		Canvas.ForceUpdateCanvases();
		// Each line runs from its start index to the next line's start, or to the end of the text
		// for the last line. For starts 0 and 12 in a 20-character text, that gives [0,12) and
		// [12,20). An empty or out-of-range line stays null in the array.
		string[] lineTexts = new string[mainText.cachedTextGenerator.lineCount];
		string fullText = mainText.text;
		IList<UILineInfo> lines = mainText.cachedTextGenerator.lines;
		for (int i = 0; i < lines.Count; i++)
		{
			int startCharIdx = lines[i].startCharIdx;
			int endCharIdx;
			if (i + 1 != lines.Count)
			{
				endCharIdx = lines[i + 1].startCharIdx;
			}
			else
			{
				endCharIdx = fullText.Length;
			}
			int lineLength = endCharIdx - startCharIdx;
			if (fullText.Length >= startCharIdx + lineLength && lineLength > 0)
			{
				lineTexts[i] = fullText.Substring(startCharIdx, lineLength);
			}
		}
		return lineTexts;
	}

	public bool IsTruncated(string intendedText)
	{
		Canvas.ForceUpdateCanvases();
		// The text counts as truncated when the generator produced fewer characters than the
		// intended string holds.
		return mainText.cachedTextGenerator.characterCount < intendedText.Length;
	}

	public void SwitchToDefaultFont()
	{
		// The font switch applies only in English; other languages keep whatever font is set.
		if (Localization.CurrentLanguage == Language.English)
		{
			mainText.font = defaultFont;
		}
	}

	public void SwitchToSmallFont()
	{
		if (Localization.CurrentLanguage == Language.English)
		{
			mainText.font = smallFont;
		}
	}

	private string ConvertCodes(string text)
	{
		Color color = defaultColor;
		string convertedText = "";
		// After a code, i moves just past it, and the character found there is emitted in the
		// current color. A color code stays in effect until the next one. Prefab objects go under
		// the parent at its local origin and are tracked for Clear.
		for (int i = 0; text.Length > i; i++)
		{
			string dialogueCode = DialogueParser.GetDialogueCode(text, i);
			if (!string.IsNullOrEmpty(dialogueCode))
			{
				i += dialogueCode.Length;
				if (dialogueCode.StartsWith("[c"))
				{
					color = DialogueParser.GetColorFromCode(dialogueCode, defaultColor);
				}
				if (dialogueCode.StartsWith("[prefab"))
				{
					string prefabName = DialogueParser.GetStringValue(dialogueCode, "prefab");
					GameObject additive = Object.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/GBCUI/TextAdditive/" + prefabName), transform.parent);
					additive.transform.localPosition = Vector2.zero;
					additiveObjects.Add(additive);
				}
			}
			if (i < text.Length)
			{
				string coloredChar = GameColors.ColorCharacter(text[i], color);
				convertedText += coloredChar;
			}
		}
		return convertedText;
	}
}
