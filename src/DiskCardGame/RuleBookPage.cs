/*
 * Base rulebook page that writes its header, plus a static helper that expands card definition
 * tags in rulebook text.
 */
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class RuleBookPage : ManagedBehaviour
{
	[SerializeField]
	private TextMeshPro headerTextMesh;

	private const string DEFINE_CARD_CODE = "[define:";

	/// <summary>
	/// Translates the text, then replaces [define:Name] tags one at a time, first occurrence first.
	/// Each becomes a sentence giving the named card's name, power, health and default abilities,
	/// each ability prefixed by ", ". A tag without a closing bracket ends the loop and stays in
	/// the text.
	/// </summary>
	public static string ParseCardDefinition(string baseText)
	{
		string parsedText = Localization.Translate(baseText);
		while (parsedText.Contains("[define:"))
		{
			int startIndex = parsedText.IndexOf("[define:");
			string defineTag = parsedText.Substring(startIndex);
			if (!defineTag.Contains("]"))
			{
				break;
			}
			int closeIndex = defineTag.IndexOf("]");
			defineTag = defineTag.Substring(0, closeIndex + 1);
			CardInfo cardByName = CardLoader.GetCardByName(defineTag.Split(':')[1].Replace("]", ""));
			string abilityNames = "";
			CardInfo cardInfo = cardByName;
			foreach (Ability defaultAbility in cardInfo.DefaultAbilities)
			{
				abilityNames += string.Format(Localization.Translate(", {0}"), Localization.Translate(AbilitiesUtil.GetInfo(defaultAbility).rulebookName));
			}
			string newValue = string.Format(Localization.Translate("A {0} is defined as: {1} Power, {2} Health{3}."), cardByName.DisplayedNameLocalized, cardByName.Attack, cardByName.Health, abilityNames);
			parsedText = parsedText.Replace(defineTag, newValue);
		}
		return parsedText;
	}

	public virtual void FillPage(string headerText, params object[] otherArgs)
	{
		// Pages without a header mesh ignore the header text.
		if (headerTextMesh != null)
		{
			headerTextMesh.text = headerText;
		}
	}
}
