/*
 * Shows gem gains and losses by fading each gem renderer's emission between that gem's lit color
 * and a default color. The default is read from the first gem in Start. Setup and CleanUp do
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class MagnificusResourcesManager : ResourcesManager
{
	[SerializeField]
	private List<Renderer> gemsRenderers;

	[SerializeField]
	[ColorUsage(true, true)]
	private List<Color> gemsLitColors;

	private Color defaultGemColor;

	private void Start()
	{
		defaultGemColor = gemsRenderers[0].material.GetColor("_EmissionColor");
	}

	public override IEnumerator Setup()
	{
		yield break;
	}

	public override IEnumerator CleanUp()
	{
		yield break;
	}

	protected override IEnumerator ShowAddGem(GemType gem)
	{
		SetGemLit(gem, lit: true);
		yield return new WaitForSeconds(0.05f);
	}

	protected override IEnumerator ShowLoseGem(GemType gem)
	{
		SetGemLit(gem, lit: false);
		yield return new WaitForSeconds(0.05f);
	}

	/// <summary>
	/// The gem enum value indexes both gemsRenderers and gemsLitColors, so both lists must follow
	/// the enum's order and cover every gem.
	/// </summary>
	private void SetGemLit(GemType gem, bool lit)
	{
		Tween.ShaderColor(gemsRenderers[(int)gem].material, "_EmissionColor", lit ? gemsLitColors[(int)gem] : defaultGemColor, 0.1f, 0f, Tween.EaseInOut);
	}
}
