/*
 * Fills the header through the base page, then shows the ability that is passed as the first
 * argument.
 */
using UnityEngine;

namespace DiskCardGame;

public class AbilityPage : RuleBookPage
{
	[SerializeField]
	private AbilityPageContent mainAbilityGroup;

	public override void FillPage(string headerText, params object[] otherArgs)
	{
		base.FillPage(headerText, otherArgs);
		mainAbilityGroup.ShowAbility((Ability)otherArgs[0], fillerAbility: false);
	}
}
