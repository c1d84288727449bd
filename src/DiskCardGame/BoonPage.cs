/*
 * Rulebook page for a boon that looks up the boon type passed first and shows its icon, translated
 * name and description.
 */
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class BoonPage : RuleBookPage
{
	[SerializeField]
	private Renderer iconRenderer;

	[SerializeField]
	private Renderer iconRenderer2;

	[SerializeField]
	private TextMeshPro nameTextMesh;

	[SerializeField]
	private TextMeshPro descriptionTextMesh;

	public override void FillPage(string headerText, params object[] otherArgs)
	{
		base.FillPage(headerText, otherArgs);
		BoonData data = BoonsUtil.GetData((BoonData.Type)otherArgs[0]);
		// Both icon renderers show the same boon icon.
		iconRenderer.material.mainTexture = (iconRenderer2.material.mainTexture = data.icon);
		nameTextMesh.text = Localization.Translate(data.displayedName);
		// The translated description goes through DialogueParser with square-bracket delimiters
		// before it is displayed.
		descriptionTextMesh.text = DialogueParser.GetUnformattedMessage(Localization.Translate(data.description), "[", "]");
	}
}
