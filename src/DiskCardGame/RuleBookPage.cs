using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class RuleBookPage : ManagedBehaviour
{
	[SerializeField]
	private TextMeshPro headerTextMesh;

	private const string DEFINE_CARD_CODE = "[define:";

	/// <summary>
	/// Replaces each "[define:Name]" with that card's name, power, health and ability names.
	/// Parsing stops at the first tag with no closing "]".
	/// </summary>
	public static string ParseCardDefinition(string baseText)
	{
		string text = Localization.Translate(baseText);
		while (text.Contains("[define:"))
		{
			int startIndex = text.IndexOf("[define:");
			string text2 = text.Substring(startIndex);
			if (!text2.Contains("]"))
			{
				break;
			}
			int num = text2.IndexOf("]");
			text2 = text2.Substring(0, num + 1);
			// The card name is the text between the first ':' and the "]".
			CardInfo cardByName = CardLoader.GetCardByName(text2.Split(':')[1].Replace("]", ""));
			string text3 = "";
			CardInfo cardInfo = cardByName;
			foreach (Ability defaultAbility in cardInfo.DefaultAbilities)
			{
				text3 += string.Format(Localization.Translate(", {0}"), Localization.Translate(AbilitiesUtil.GetInfo(defaultAbility).rulebookName));
			}
			string newValue = string.Format(Localization.Translate("A {0} is defined as: {1} Power, {2} Health{3}."), cardByName.DisplayedNameLocalized, cardByName.Attack, cardByName.Health, text3);
			// Replace swaps every identical tag at once, so a repeated card resolves in one pass.
			text = text.Replace(text2, newValue);
		}
		return text;
	}

	/// <summary>
	/// The base fills only the header, and skips it when no header mesh is set.
	/// </summary>
	public virtual void FillPage(string headerText, params object[] otherArgs)
	{
		if (headerTextMesh != null)
		{
			headerTextMesh.text = headerText;
		}
	}
}
