/*
 * Slot for a reusable hammer. Activation returns the hammer instead of consuming it, and cleanup
 * plays its exit animation and destroys it half a second later.
 */
using UnityEngine;

namespace DiskCardGame;

public class HammerItemSlot : ConsumableItemSlot
{
	[SerializeField]
	private ItemData hammerData;

	public void InitializeHammer()
	{
		CreateItem(hammerData);
		SetEnabled(enabled: true);
	}

	public void CleanupHammer()
	{
		SetEnabled(enabled: false);
		Consumable.PlayExitAnimation();
		Destroy(Consumable.gameObject, 0.5f);
	}

	protected override void CompleteItemActivation()
	{
		Consumable.PlayEnterAnimation();
		SetEnabled(enabled: true);
	}
}
