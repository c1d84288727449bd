/*
 * Editor-created asset describing a consumable item: a power level held to 0–5 by the inspector
 * slider, its displayed description, its rulebook entry, and flags for where and how it may be
 * handed out.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame;

[CreateAssetMenu(fileName = "ConsumableItem", menuName = "Items/Consumable", order = 1)]
public class ConsumableItemData : ItemData
{
	private const int MIN_POWER = 0;

	private const int MAX_POWER = 5;

	[Title("Power Level")]
	[Range(0f, 5f)]
	public int powerLevel;

	[Title("Displayed Info")]
	public string description;

	[Title("Rulebook")]
	public AbilityMetaCategory rulebookCategory;

	public string rulebookName;

	[TextArea]
	public string rulebookDescription;

	public Sprite rulebookSprite;

	[Title("Availability")]
	public bool regionSpecific;

	public bool notRandomlyGiven;
}
