/*
 * Shows one ability on a rulebook page, with its translated name, its rulebook description with
 * the creature placeholder replaced, and its icon texture.
 */
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class AbilityPageContent : ManagedBehaviour
{
	[SerializeField]
	private Renderer iconRenderer;

	[SerializeField]
	private TextMeshPro nameTextMesh;

	[SerializeField]
	private TextMeshPro descriptionTextMesh;

	public void ShowAbility(Ability ability, bool fillerAbility)
	{
		AbilityInfo info = AbilitiesUtil.GetInfo(ability);
		nameTextMesh.text = Localization.Translate(info.rulebookName);
		string description = info.LocalizedRulebookDescription.Replace("[creature]", Localization.Translate("a card bearing this sigil"));
		// Only the first character is uppercased, so a description that opens with the substituted
		// lowercase phrase still starts with a capital.
		string firstLetter = description.Substring(0, 1);
		description = description.Remove(0, 1);
		description = description.Insert(0, Localization.ToUpper(firstLetter));
		descriptionTextMesh.text = description;
		iconRenderer.material.mainTexture = AbilitiesUtil.LoadAbilityIcon(ability.ToString(), fillerAbility, false);
	}
}
