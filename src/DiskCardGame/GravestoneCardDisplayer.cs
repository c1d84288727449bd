/*
 * Extends the 3D displayer for gravestone cards, whose portraits load from the GrimoraPortraits
 * path. After the base fill, it mirrors the portrait, name and bones cost onto their shadow and
 * blocker copies and rebuilds the curved text meshes.
 */
using System.Collections.Generic;
using ntw.CurvedTextMeshPro;
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class GravestoneCardDisplayer : CardDisplayer3D
{
	[Header("Gravestone")]
	[SerializeField]
	private SpriteRenderer portraitShadow;

	[SerializeField]
	private SpriteRenderer emissionBlocker;

	[SerializeField]
	private TextMeshPro titleShadow;

	[SerializeField]
	private TextMeshPro costText;

	[SerializeField]
	private TextMeshPro costShadow;

	[SerializeField]
	private List<TextProOnACurve> curvedText;

	protected override string PortraitPath => "Art/Cards/GrimoraPortraits/";

	public override void DisplayInfo(CardRenderInfo renderInfo, PlayableCard playableCard)
	{
		base.DisplayInfo(renderInfo, playableCard);
		portraitShadow.sprite = renderInfo.baseInfo.portraitTex;
		// The emission blocker shows the emissive version of the same portrait.
		emissionBlocker.sprite = GetEmissivePortrait(renderInfo.baseInfo.portraitTex);
		titleShadow.text = renderInfo.baseInfo.DisplayedNameLocalized;
		TextMeshPro textMeshPro = costText;
		// The cost text and its shadow both receive the bones cost string.
		string text = (costShadow.text = renderInfo.baseInfo.BonesCost.ToString());
		textMeshPro.text = text;
		// Curved meshes are rebuilt after the text changes so the bending fits the new strings.
		curvedText.ForEach(delegate(TextProOnACurve x)
		{
			x.UpdateMesh();
		});
	}
}
