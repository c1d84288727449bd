/*
 * Holds one consumable item and turns a click on it into use. A click runs ConsumeItem when the
 * item can activate; otherwise it shows a hint or reaction and shakes the item. ConsumeItem locks
 * the view and the cursor, runs the item's activation sequence, and then either returns the item
 * or removes it from the slot and the save data. ActivatingItem is true for that whole span.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class ConsumableItemSlot : ItemSlot
{
	[SerializeField]
	private GenericAltInputInteractable rulebookInteractable;

	public bool ActivatingItem { get; private set; }

	public override CursorType CursorType
	{
		get
		{
			// The pickup cursor appears only while the item can be used right now.
			if (!Consumable.CanActivate())
			{
				return CursorType.Default;
			}
			return CursorType.Pickup;
		}
	}

	protected ConsumableItem Consumable => this.Item as ConsumableItem;

	public void CreateItem(string itemName, bool skipDropAnimation = false)
	{
		CreateItem(ItemsUtil.GetConsumableByName(itemName), skipDropAnimation);
	}

	public override void CreateItem(ItemData data, bool skipDropAnimation = false)
	{
		base.CreateItem(data, skipDropAnimation);
		if (rulebookInteractable != null)
		{
			// Alternate-clicking the slot opens the rulebook at the page named after the item's
			// data asset.
			rulebookInteractable.AlternateSelectStarted += delegate
			{
				Singleton<RuleBookController>.Instance.OpenToItemPage(data.name, false);
			};
		}
		if (data != null)
		{
			SetEnabled(enabled: true);
		}
	}

	protected override void OnCursorSelectStart()
	{
		if (Consumable != null)
		{
			if (Consumable.CanActivate())
			{
				StartCoroutine(ConsumeItem());
				return;
			}
			// Choosing the hint: outside battle, a hint shows only when the save is in part 1
			// (IsPart1). During the draw phase the draw-phase hint shows; otherwise the item
			// reacts to its own unmet prerequisites. The shake plays in every one of these cases.
			if (!GameFlowManager.IsCardBattle)
			{
				if (SaveManager.SaveFile.IsPart1)
				{
					HintsHandler.OnClickOnConsumableOutsideOfBattle();
				}
			}
			else if (Singleton<TurnManager>.Instance.IsPlayerDrawPhase)
			{
				HintsHandler.OnClickOnConsumableDuringDrawPhase();
			}
			else if (!Consumable.ExtraActivationPrerequisitesMet())
			{
				Consumable.OnExtraActivationPrerequisitesNotMet();
			}
			Consumable.PlayShakeAnimation();
		}
	}

	protected override void OnCursorStay()
	{
		if (Consumable.CanActivate())
		{
			this.Item.ShowHighlighted(highlighted: true);
		}
		if (ConsumableItem.ConsumablesCanBeActivated() && rulebookInteractable != null)
		{
			rulebookInteractable.SetEnabled(enabled: true);
		}
	}

	protected override void OnCursorExit()
	{
		if (this.Item != null)
		{
			this.Item.ShowHighlighted(highlighted: false);
		}
		if (rulebookInteractable != null)
		{
			rulebookInteractable.SetEnabled(enabled: false);
		}
	}

	protected override void OnInteractionDisabled()
	{
		if (this.Item != null)
		{
			this.Item.ShowHighlighted(highlighted: false);
		}
	}

	private IEnumerator ConsumeItem()
	{
		ProgressionData.SetMechanicLearned(MechanicsConcept.UsingConsumables);
		ActivatingItem = true;
		Singleton<RuleBookController>.Instance.SetShown(shown: false, offsetView: true);
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: true);
		Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
		SetEnabled(enabled: false);
		Consumable.ActivationCancelled = false;
		yield return Consumable.ActivateSequence();
		// A cancelled activation puts the item back and re-enables the slot instead of consuming
		// it.
		if (Consumable.ActivationCancelled)
		{
			Consumable.PlayEnterAnimation();
			SetEnabled(enabled: true);
		}
		else
		{
			CompleteItemActivation();
		}
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(0.1f);
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
		ActivatingItem = false;
	}

	protected virtual void CompleteItemActivation()
	{
		// The collider is turned off before destruction so the emptied slot can't be hovered or
		// clicked. HammerItemSlot overrides this to keep its item.
		GetComponent<Collider>().enabled = false;
		Singleton<ItemsManager>.Instance.RemoveItemFromSaveData((Consumable.Data).name);
		DestroyItem();
	}
}
