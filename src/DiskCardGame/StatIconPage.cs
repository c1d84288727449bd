/*
 * Rulebook page for a special stat icon, looked up by the name string passed first, that shows its
 * texture and its translated name and description.
 */
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class StatIconPage : RuleBookPage
{
	[SerializeField]
	private Renderer iconRenderer;

	[SerializeField]
	private TextMeshPro nameTextMesh;

	[SerializeField]
	private TextMeshPro descriptionTextMesh;

	public override void FillPage(string headerText, params object[] otherArgs)
	{
		base.FillPage(headerText, otherArgs);
		StatIconInfo iconInfo = StatIconInfo.GetIconInfo(otherArgs[0] as string);
		iconRenderer.material.mainTexture = iconInfo.iconGraphic;
		nameTextMesh.text = Localization.Translate(iconInfo.rulebookName);
		descriptionTextMesh.text = Localization.Translate(iconInfo.rulebookDescription);
	}
}
