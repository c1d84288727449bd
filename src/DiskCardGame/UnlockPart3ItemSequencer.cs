/*
 * Offers one part 3 item for the player to take. Only the first slot is filled, with the shield
 * generator if the node asks for it and the battery for any other unlock. The description must be
 * dismissed before the slot becomes clickable, and the coroutine waits for the slot's select to
 * begin. The unlock is saved, the item animates out and is destroyed, a one-time tutorial may
 * play, and the game returns to the map.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class UnlockPart3ItemSequencer : SelectItemsSequencer
{
	public IEnumerator UnlockItem(UnlockPart3ItemNodeData nodeData)
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
		string itemName = ((nodeData.itemUnlock == Part3SaveData.ItemUnlock.ShieldGenerator) ? "ShieldGenerator" : "Battery");
		ConsumableItemData data = ItemsUtil.GetConsumableByName(itemName);
		bool itemTaken = false;
		SelectableItemSlot selectableItemSlot = slots[0];
		selectableItemSlot.gameObject.SetActive(value: true);
		selectableItemSlot.CreateItem(data, false);
		// Flag is set on the start of a select, not its end, so the wait below ends as soon as the
		// item is clicked.
		selectableItemSlot.CursorSelectStarted += delegate
		{
			itemTaken = true;
		};
		yield return new WaitForSeconds(0.35f);
		yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(data.description);
		SetSlotCollidersEnabled(collidersEnabled: true);
		yield return new WaitUntil(() => itemTaken);
		// Guard keeps a repeat unlock from adding a second entry; the items list stores the enum
		// name as its string.
		if (!Part3SaveData.Data.unlockedItems.Contains(nodeData.itemUnlock))
		{
			Part3SaveData.Data.unlockedItems.Add(nodeData.itemUnlock);
			Part3SaveData.Data.items.Add(nodeData.itemUnlock.ToString());
		}
		DisableSlotsAndExitItems(selectableItemSlot);
		// The chosen item's exit is played here because DisableSlotsAndExitItems skips the
		// selected slot.
		selectableItemSlot.Item.PlayExitAnimation();
		yield return new WaitForSeconds(0.125f);
		Singleton<ItemsManager>.Instance.UpdateItems(false);
		SetSlotsActive(active: false);
		// Slots are deactivated first and then the item object is destroyed, so a new item is
		// created on the next unlock.
		UnityEngine.Object.Destroy(selectableItemSlot.Item.gameObject);
		if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3Consumables))
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("UnlockItemTutorial");
			ProgressionData.SetMechanicLearned(MechanicsConcept.Part3Consumables);
			yield return new WaitForSecondsRealtime(0.1f);
		}
		// Map transition happens only when a game flow manager exists.
		if (Singleton<GameFlowManager>.Instance != null)
		{
			Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map);
		}
	}
}
