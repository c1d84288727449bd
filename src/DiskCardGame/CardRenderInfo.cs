/*
 * Bundles everything a card displayer needs to draw one card: the base CardInfo, stat values,
 * portrait overrides, text colours and offsets, and per-ability flip and icon overrides. The
 * CardInfo constructor seeds attack and health from the card, while the parameterless one leaves
 * baseInfo null and the stats at zero.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace DiskCardGame;

public class CardRenderInfo
{
	public CardInfo baseInfo;

	public List<CardModificationInfo> temporaryMods = new List<CardModificationInfo>();

	public string nameOverride;

	public int energyCost;

	public bool showSpecialStats;

	public int attack;

	public int health;

	public Sprite portraitOverride;

	public Texture baseTextureOverride;

	public GameObject prefabPortrait;

	public bool hidePortrait;

	public bool expandedPortrait;

	public bool forceEmissivePortrait;

	public bool flippedPortrait;

	public bool hiddenCost;

	public bool hiddenAttack;

	public bool hiddenHealth;

	/// <summary>
	/// All colours default to black until a render layer or caller sets them.
	/// </summary>
	public Color portraitColor = Color.black;

	public Color nameTextColor = Color.black;

	public Color attackTextColor = Color.black;

	public Color healthTextColor = Color.black;

	public Color defaultAbilityColor = Color.black;

	public Vector2 healthTextOffset;

	public Vector2 defaultAbilitiesOffset;

	public List<Ability> flippedAbilityIcons = new List<Ability>();

	public Dictionary<Ability, Texture> overriddenAbilityIcons = new Dictionary<Ability, Texture>();

	public CardRenderInfo()
	{
	}

	public CardRenderInfo(CardInfo info)
	{
		baseInfo = info;
		attack = info.Attack;
		health = info.Health;
	}

	/// <summary>
	/// Keeps the list free of duplicates. Flipping an already flipped ability, or unflipping one
	/// that is not listed, changes nothing.
	/// </summary>
	public void SetAbilityFlipped(Ability ability, bool flipped)
	{
		if (flipped && !flippedAbilityIcons.Contains(ability))
		{
			flippedAbilityIcons.Add(ability);
		}
		else if (!flipped && flippedAbilityIcons.Contains(ability))
		{
			flippedAbilityIcons.Remove(ability);
		}
	}

	/// <summary>
	/// Adds a new entry or replaces the existing one, so the last texture set for an ability wins.
	/// </summary>
	public void OverrideAbilityIcon(Ability ability, Texture texture)
	{
		if (!overriddenAbilityIcons.ContainsKey(ability))
		{
			overriddenAbilityIcons.Add(ability, texture);
		}
		else
		{
			overriddenAbilityIcons[ability] = texture;
		}
	}
}
