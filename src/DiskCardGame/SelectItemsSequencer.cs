/*
 * Base for sequences that offer items in a list of slots. Slots start hidden with colliders and
 * gamepad control off. Subclasses activate slots, enable their colliders when input should be
 * taken, and on a pick call DisableSlotsAndExitItems, which leaves the chosen item in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class SelectItemsSequencer : ManagedBehaviour
{
	[SerializeField]
	protected List<SelectableItemSlot> slots;

	[SerializeField]
	protected GamepadGridControl slotsGamepadControl;

	protected virtual void Start()
	{
		SetSlotCollidersEnabled(collidersEnabled: false);
		SetSlotsActive(active: false);
	}

	protected void SetSlotCollidersEnabled(bool collidersEnabled)
	{
		slotsGamepadControl.enabled = collidersEnabled;
		foreach (SelectableItemSlot slot in slots)
		{
			slot.SetEnabled(collidersEnabled);
		}
	}

	protected void SetSlotsActive(bool active)
	{
		foreach (SelectableItemSlot slot in slots)
		{
			slot.gameObject.SetActive(active);
			// Delegates are cleared on every show or hide, so handlers added during one use of a
			// slot do not fire in a later use.
			slot.ClearDelegates();
		}
	}

	/// <summary>
	/// selectedSlot must hold an item. Only the other slots that hold items play their exit
	/// animation; the selected item is left for the caller.
	/// </summary>
	protected void DisableSlotsAndExitItems(SelectableItemSlot selectedSlot)
	{
		selectedSlot.Item.ShowHighlighted(highlighted: false);
		SetSlotCollidersEnabled(collidersEnabled: false);
		foreach (SelectableItemSlot slot in slots)
		{
			if (slot != selectedSlot && slot.Item != null)
			{
				slot.Item.PlayExitAnimation();
			}
		}
	}
}
