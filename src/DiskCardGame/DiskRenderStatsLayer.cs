/*
 * Draws a card onto a disk-style screen: name text, one seeded decorative label, energy cells, gem
 * squares and conduit parts. It forces portrait and text colours to the current light colour.
 * Cards with a dynamic portrait are live-rendered through CardRenderCamera, and all others fall
 * back to snapshot rendering in the base class. During card battles, ManagedUpdate lights each gem
 * renderer whose gem the player holds. The light colour starts as GameColors blue; setting or
 * resetting it re-lights the screen and energy cells.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class DiskRenderStatsLayer : RenderStatsLayer
{
	[SerializeField]
	private Renderer frontScreenRenderer;

	[SerializeField]
	private TextMeshPro labelText;

	[SerializeField]
	private List<GameObject> labels;

	[SerializeField]
	private Renderer energyCells;

	[SerializeField]
	private List<GameObject> gemSquares;

	[SerializeField]
	private List<Renderer> gemRenderers;

	[SerializeField]
	private GameObject conduitParent;

	private Color lightColor;

	private Color defaultLightColor;

	private int cardEnergyCost;

	private MaterialPropertyBlock gemsPropertyBlock;

	/// <summary>
	/// The front screen renderer is the surface that receives the rendered card.
	/// </summary>
	public override Renderer Renderer => frontScreenRenderer;

	private void Awake()
	{
		defaultLightColor = GameColors.Instance.blue;
		lightColor = defaultLightColor;
		gemsPropertyBlock = new MaterialPropertyBlock();
	}

	private void OnDisable()
	{
		if (!(Singleton<CardRenderCamera>.Instance == null))
		{
			// Releases this layer's live camera. The call is skipped when no CardRenderCamera
			// instance exists.
			Singleton<CardRenderCamera>.Instance.StopLiveRenderCard(this);
		}
	}

	public override void ManagedUpdate()
	{
		// The first gem square stands in for all of them, since RenderCard toggles them together.
		// The list must have at least one element.
		if (!gemSquares[0].activeInHierarchy || !GameFlowManager.IsCardBattle)
		{
			return;
		}
		for (int i = 0; i < gemRenderers.Count; i++)
		{
			// A property block sets emission per renderer without creating material instances.
			gemRenderers[i].GetPropertyBlock(gemsPropertyBlock);
			// Renderer index i is cast to GemType, so gemRenderers must follow the enum's order.
			bool hasGem = Singleton<ResourcesManager>.Instance.HasGem((GemType)i);
			gemsPropertyBlock.SetColor("_EmissionColor", hasGem ? Color.white : Color.black);
			gemRenderers[i].SetPropertyBlock(gemsPropertyBlock);
		}
	}

	public override void RenderCard(CardRenderInfo info)
	{
		labelText.SetText(info.baseInfo.DisplayedNameLocalized);
		UpdateLabel(info);
		// The cost is kept so UpdateEnergyCost can re-colour the cells after a light colour
		// change.
		cardEnergyCost = info.energyCost;
		UpdateEnergyCost();
		if (info.baseInfo.Gemified)
		{
			gemSquares.ForEach(delegate(GameObject x)
			{
				x.SetActive(true);
			});
		}
		else
		{
			gemSquares.ForEach(delegate(GameObject x)
			{
				x.SetActive(false);
			});
		}
		conduitParent.SetActive(info.baseInfo.HasConduitAbility() || info.temporaryMods.Exists((CardModificationInfo x) => x.HasConduitAbility()));
		info.forceEmissivePortrait = true;
		// The chained assignment sets all five colours to lightColor.
		info.portraitColor = (info.defaultAbilityColor = (info.healthTextColor = (info.attackTextColor = (info.nameTextColor = lightColor))));
		// Orange is checked first: when both gems are held, only the attack text turns gold.
		if (info.baseInfo.Gemified && GameFlowManager.IsCardBattle)
		{
			if (Singleton<ResourcesManager>.Instance.HasGem(GemType.Orange))
			{
				info.attackTextColor = GameColors.Instance.gold;
			}
			else if (Singleton<ResourcesManager>.Instance.HasGem(GemType.Green))
			{
				info.healthTextColor = GameColors.Instance.brightLimeGreen;
			}
		}
		if (info.baseInfo.appearanceBehaviour.Contains(CardAppearanceBehaviour.Appearance.DynamicPortrait))
		{
			// The portrait prefab is handed to the live camera's displayer and the static portrait
			// is hidden, so the animated one shows instead.
			if (Renderer != null)
			{
				info.prefabPortrait = info.baseInfo.AnimatedPortrait;
				info.hidePortrait = true;
				Singleton<CardRenderCamera>.Instance.LiveRenderCard(info, this, PlayableCard);
			}
		}
		else
		{
			base.RenderCard(info);
		}
	}

	public void SetLightColor(Color c)
	{
		lightColor = c;
		SetScreenElementsShown(shown: true);
		UpdateEnergyCost();
	}

	public void ResetLightColor()
	{
		lightColor = defaultLightColor;
		SetScreenElementsShown(shown: true);
		UpdateEnergyCost();
	}

	public void SetScreenElementsShown(bool shown)
	{
		Color color = (shown ? Color.white : Color.black);
		frontScreenRenderer.material.SetColor("_EmissionColor", color);
		frontScreenRenderer.material.EnableKeyword("_EMISSION");
	}

	/// <summary>
	/// Cells fill from the end of the materials array. With 6 materials and a cost of 2, materials
	/// 5 and 4 take the light colour and 0 to 3 turn black.
	/// </summary>
	private void UpdateEnergyCost()
	{
		for (int i = 0; i < energyCells.materials.Length; i++)
		{
			Color value = ((i < cardEnergyCost) ? lightColor : Color.black);
			energyCells.materials[energyCells.materials.Length - i - 1].SetColor("_EmissionColor", value);
			energyCells.materials[energyCells.materials.Length - i - 1].EnableKeyword("_EMISSION");
		}
	}

	private void UpdateLabel(CardRenderInfo info)
	{
		labels.ForEach(delegate(GameObject x)
		{
			x.SetActive(false);
		});
		// The seed mixes the name hash with the mod count, so within a run a card keeps the same
		// label until its name or mod count changes.
		int index = new System.Random(info.baseInfo.name.GetHashCode() + info.baseInfo.Mods.Count).Next(0, labels.Count - 1);
		labels[index].SetActive(true);
	}
}
