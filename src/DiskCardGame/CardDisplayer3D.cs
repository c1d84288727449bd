/*
 * Draws a card's data onto a 3D card: name, stat text, ability and stat icons, tribe icons,
 * decals, portrait and background texture. DisplayInfo is the entry point: after the base
 * displayer runs, it applies each layer in turn. Most layers reset or overwrite what an earlier
 * call left, so one card object can be reused for a different card. Awake records the default
 * positions and scales that later offsets and the expanded-portrait toggle are measured from, so
 * it must run before any display. A prefab portrait is instantiated as a child and kept until the
 * render info asks for a different one.
 */
using System.Collections.Generic;
using GBC;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public class CardDisplayer3D : CardDisplayer
{
	public const string DECAL_TEXTURE_PATH = "Art/Cards/Decals/";

	[Title("Text References")]
	[SerializeField]
	protected TextMeshPro nameText;

	[SerializeField]
	protected TextMeshPro healthText;

	[SerializeField]
	protected TextMeshPro attackText;

	[Title("Renderer References")]
	[SerializeField]
	private Renderer nameGraphicRenderer;

	[SerializeField]
	private SpriteRenderer emissivePortraitRenderer;

	[SerializeField]
	private List<Renderer> decalRenderers;

	[SerializeField]
	private List<SpriteRenderer> tribeIconRenderers;

	[Title("Card Backgrounds")]
	[SerializeField]
	private UnityEngine.Texture2D defaultCardBackground;

	/// <summary>
	/// Prefab of the portrait currently instantiated. DisplayInfo compares it by reference with
	/// each render info to decide whether instantiatedPortraitObj must be rebuilt.
	/// </summary>
	private GameObject portraitPrefab;

	private GameObject instantiatedPortraitObj;

	private Vector2 defaultHealthTextPos;

	private Vector2 defaultPortraitPos;

	private Vector2 defaultPortraitScale;

	private CardAbilityIcons AbilityIcons => GetComponentInChildren<CardAbilityIcons>();

	private CardStatIcons StatIcons => GetComponentInChildren<CardStatIcons>();

	/// <summary>
	/// Folder searched for emissive sprite variants; subclasses can point it elsewhere.
	/// </summary>
	protected virtual string PortraitPath => "Art/Cards/Portraits/";

	private void Awake()
	{
		defaultHealthTextPos = healthText.transform.localPosition;
		defaultPortraitPos = portraitRenderer.transform.localPosition;
		defaultPortraitScale = portraitRenderer.transform.localScale;
	}

	/// <summary>
	/// The glow is shown when the render info forces it, when the card carries a merge mod, or when
	/// it is an opponent's card with a totem mod. A null render info or base info means no glow.
	/// </summary>
	public static bool EmissionEnabledForCard(CardRenderInfo renderInfo, PlayableCard playableCard)
	{
		if (renderInfo != null && renderInfo.baseInfo != null)
		{
			bool hasOpponentTotemMod = playableCard != null && playableCard.OpponentCard && playableCard.HasModFromTotem();
			bool hasCardMergeMod = renderInfo.baseInfo.HasModFromCardMerge();
			return renderInfo.forceEmissivePortrait || hasOpponentTotemMod || hasCardMergeMod;
		}
		return false;
	}

	public override void DisplayInfo(CardRenderInfo renderInfo, PlayableCard playableCard)
	{
		base.DisplayInfo(renderInfo, playableCard);
		UpdateElementPositions(renderInfo);
		DisplayAbilityIcons(renderInfo, playableCard);
		DisplaySpecialStatIcons(renderInfo, playableCard);
		if (nameGraphicRenderer != null)
		{
			nameGraphicRenderer.enabled = renderInfo.baseInfo.titleGraphic != null;
			nameGraphicRenderer.material.mainTexture = renderInfo.baseInfo.titleGraphic;
		}
		// A title graphic replaces the printed name, so the name text is blanked whenever one
		// exists.
		if (renderInfo.baseInfo.titleGraphic != null)
		{
			SetName("");
		}
		portraitRenderer.gameObject.SetActive(!renderInfo.hidePortrait);
		if (emissivePortraitRenderer != null)
		{
			emissivePortraitRenderer.gameObject.SetActive(!renderInfo.hidePortrait);
		}
		if (!renderInfo.hidePortrait)
		{
			SetPortraitColor(renderInfo.portraitColor);
			UpdateEmissivePortrait(EmissionEnabledForCard(renderInfo, playableCard));
		}
		// The portrait prefab changes only when the reference differs. The old instance is
		// destroyed first, then the new prefab, if any, is instantiated under this card. A null
		// prefab just clears the old one.
		if (renderInfo.prefabPortrait != portraitPrefab)
		{
			if (instantiatedPortraitObj != null)
			{
				portraitPrefab = null;
				Object.Destroy(instantiatedPortraitObj);
			}
			if (renderInfo.prefabPortrait != null)
			{
				portraitPrefab = renderInfo.prefabPortrait;
				instantiatedPortraitObj = Object.Instantiate(portraitPrefab, base.transform);
			}
		}
		// Dynamic portraits rebuild their layers from the card's mods on every display, even when
		// the instance is reused.
		if (portraitPrefab != null)
		{
			DynamicCardPortrait dynamicPortrait = instantiatedPortraitObj.GetComponent<DynamicCardPortrait>();
			if (dynamicPortrait != null)
			{
				dynamicPortrait.ApplyCardInfo(renderInfo.baseInfo);
			}
		}
		UpdateTribeIcon(renderInfo.baseInfo);
		DisplayDecals(renderInfo.baseInfo.Decals);
		SetPortraitExpanded(renderInfo.expandedPortrait);
		// Falls back to the serialized default background when there is no override, so an earlier
		// override does not linger.
		BaseRenderer.material.mainTexture = ((renderInfo.baseTextureOverride != null) ? renderInfo.baseTextureOverride : defaultCardBackground);
	}

	protected override void SetName(string name)
	{
		if (!(nameText != null))
		{
			return;
		}
		SequentialText sequentialText = nameText.GetComponent<SequentialText>();
		// Skips the update while a SequentialText on the name is still playing a message, so a
		// running text animation is not overwritten.
		if (!(sequentialText != null) || !sequentialText.PlayingMessage)
		{
			if (nameText != null)
			{
				nameText.text = Localization.ToUpper(Localization.Translate(name));
			}
		}
	}

	protected override void SetAttackHidden(bool hidden)
	{
		attackText.GetComponent<Renderer>().enabled = !hidden;
	}

	protected override void SetHealthHidden(bool hidden)
	{
		healthText.GetComponent<Renderer>().enabled = !hidden;
	}

	protected override void SetStatsText(int attack, int health, int minShownHealth = 0)
	{
		attackText.text = Mathf.Max(0, attack).ToString();
		// Attack is clamped at zero and health at minShownHealth. For example, health -2 with
		// minShownHealth 0 shows "0".
		healthText.text = Mathf.Max(minShownHealth, health).ToString();
	}

	protected override void SetNameTextColor(Color color)
	{
		if (nameText != null)
		{
			nameText.color = color;
		}
	}

	protected override void SetAttackTextColor(Color color)
	{
		attackText.color = color;
	}

	protected override void SetHealthTextColor(Color color)
	{
		healthText.color = color;
	}

	protected virtual void SetPortraitColor(Color color)
	{
		portraitRenderer.color = color;
	}

	protected Sprite GetEmissivePortrait(Sprite mainPortrait)
	{
		// The emissive variant is found by naming convention: portrait sprite "x" maps to
		// PortraitPath + "x_emission".
		string path = mainPortrait.name + "_emission";
		return ResourceBank.Get<Sprite>(PortraitPath + path);
	}

	private void UpdateTribeIcon(CardInfo info)
	{
		// Every tribe slot is cleared first so icons from a previous card do not remain.
		foreach (SpriteRenderer tribeIconRenderer in tribeIconRenderers)
		{
			tribeIconRenderer.sprite = null;
		}
		// Checks tribe values 0 through 6 in order, and each matching tribe fills the first empty
		// renderer. With two renderers and three matching tribes, only the first two found are
		// shown.
		for (int i = 0; i < 7; i++)
		{
			if (!info.IsOfTribe((Tribe)i))
			{
				continue;
			}
			foreach (SpriteRenderer tribeIconRenderer in tribeIconRenderers)
			{
				if (!(tribeIconRenderer.sprite != null))
				{
					tribeIconRenderer.sprite = ResourceBank.Get<Sprite>("Art/Cards/TribeIcons/tribeicon_" + ((Tribe)i).ToString().ToLowerInvariant());
					break;
				}
			}
		}
	}

	private void DisplayDecals(List<Texture> decalTextures)
	{
		for (int i = 0; i < decalRenderers.Count; i++)
		{
			// Renderer i shows decal i. Extra renderers are disabled, and decals beyond the
			// renderer count are not shown.
			if (decalTextures.Count > i)
			{
				decalRenderers[i].enabled = true;
				decalRenderers[i].material.mainTexture = decalTextures[i];
			}
			else
			{
				decalRenderers[i].enabled = false;
			}
		}
	}

	private void UpdateElementPositions(CardRenderInfo renderInfo)
	{
		healthText.transform.localPosition = defaultHealthTextPos + renderInfo.healthTextOffset;
		AbilityIcons.OffsetDefaultIconsPosition(renderInfo.defaultAbilitiesOffset);
	}

	private void SetPortraitExpanded(bool expanded)
	{
		// An expanded portrait uses a fixed position and scale; otherwise the values captured in
		// Awake are restored.
		portraitRenderer.transform.localPosition = (expanded ? new Vector2(0f, -0.07f) : defaultPortraitPos);
		portraitRenderer.transform.localScale = (expanded ? new Vector2(0.9f, 0.8f) : defaultPortraitScale);
	}

	private void UpdateEmissivePortrait(bool emissionEnabled)
	{
		if (emissivePortraitRenderer != null)
		{
			// The emissive layer is hidden first and re-enabled only if an emission sprite exists
			// for the current portrait, so a card without one shows no glow.
			emissivePortraitRenderer.gameObject.SetActive(value: false);
			if (emissionEnabled && portraitRenderer.sprite != null)
			{
				Sprite emissivePortrait = GetEmissivePortrait(portraitRenderer.sprite);
				if (emissivePortrait != null)
				{
					emissivePortraitRenderer.gameObject.SetActive(value: true);
					emissivePortraitRenderer.sprite = emissivePortrait;
				}
			}
		}
	}

	private void DisplayAbilityIcons(CardRenderInfo renderInfo, PlayableCard playableCard)
	{
		// Hidden abilities exist only for an in-play card; previews pass null.
		List<Ability> hiddenAbilities = ((playableCard != null) ? playableCard.Status.hiddenAbilities : null);
		AbilityIcons.UpdateAbilityIcons(info, renderInfo.temporaryMods, playableCard, hiddenAbilities);
		// Default icons are drawn charged only in a Part 3 save, for a card in a slot that lies
		// within a conduit circuit.
		bool charged = playableCard != null && playableCard.Slot != null && SaveManager.SaveFile.IsPart3 && playableCard.Slot.WithinConduitCircuit;
		AbilityIcons.SetColorOfDefaultIcons(renderInfo.defaultAbilityColor, charged);
		foreach (Ability flippedAbilityIcon in renderInfo.flippedAbilityIcons)
		{
			AbilityIcons.SetIconFlipped(flippedAbilityIcon, flipped: true);
		}
		foreach (KeyValuePair<Ability, Texture> overriddenAbilityIcon in renderInfo.overriddenAbilityIcons)
		{
			AbilityIcons.ChangeIconForAbility(overriddenAbilityIcon.Key, overriddenAbilityIcon.Value);
		}
	}

	private void DisplaySpecialStatIcons(CardRenderInfo renderInfo, PlayableCard playableCard)
	{
		// A nonzero special stat icon replaces the numeric text for the stats it applies to,
		// unless showSpecialStats is set. Otherwise both numbers are shown.
		if (info.SpecialStatIcon != 0 && !renderInfo.showSpecialStats)
		{
			bool iconAppliesToAttack = StatIconInfo.IconAppliesToAttack(info.SpecialStatIcon);
			bool iconAppliesToHealth = StatIconInfo.IconAppliesToHealth(info.SpecialStatIcon);
			SetHealthAndAttackIconsActive(iconAppliesToAttack, iconAppliesToHealth);
			StatIcons.AssignStatIcon(info.SpecialStatIcon, playableCard);
		}
		else
		{
			SetHealthAndAttackIconsActive(attackIconActive: false, healthIconActive: false);
		}
	}

	private void SetHealthAndAttackIconsActive(bool attackIconActive, bool healthIconActive)
	{
		StatIcons.UpdateIconsActive(attackIconActive, healthIconActive);
		// A stat's text and its icon are mutually exclusive: enabling an icon hides its number.
		attackText.gameObject.SetActive(!attackIconActive);
		healthText.gameObject.SetActive(!healthIconActive);
	}
}
