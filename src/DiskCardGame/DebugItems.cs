/*
 * Holds inspector-set debug values: a currency amount, consumable item assets, totem definitions
 * for whole totems, tops and bottoms, and a part3 flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class DebugItems : ManagedBehaviour
{
	[SerializeField]
	private bool part3;

	[SerializeField]
	private int debugAddCurrency;

	[SerializeField]
	private List<ConsumableItemData> debugAddConsumables;

	[SerializeField]
	private List<TotemDefinition> debugAddTotems;

	[SerializeField]
	private List<TotemDefinition> debugAddTotemTops;

	[SerializeField]
	private List<TotemDefinition> debugAddTotemBottoms;
}
