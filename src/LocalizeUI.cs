/*
 * Translates a legacy UI Text once in Awake. By default it uppercases the result by the current
 * language's rules in Localization.ToUpper.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizeUI : MonoBehaviour
{
	[SerializeField]
	private bool forceToUpper = true;

	private void Awake()
	{
		Localization.Initialize();
		LocalizeText();
	}

	private void LocalizeText()
	{
		string text = Localization.Translate(GetComponent<Text>().text);
		if (forceToUpper)
		{
			text = Localization.ToUpper(text);
		}
		GetComponent<Text>().text = text;
	}
}
