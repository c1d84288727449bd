/*
 * In Start, replaces a TextMeshPro's text with a TextAsset's whole contents when the current
 * language equals the configured one. It then marks the component dirty so it rebuilds.
 */
using TMPro;
using UnityEngine;

public class ManuallyEnteredLocalization : MonoBehaviour
{
	public Language language;

	public TextAsset text;

	private void Start()
	{
		TextMeshPro tmpText = GetComponent<TextMeshPro>();
		if (Localization.CurrentLanguage == language)
		{
			tmpText.text = text.text;
			tmpText.SetAllDirty();
		}
	}
}
