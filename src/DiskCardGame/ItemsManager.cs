using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// Keeps the table's item slots in step with the items in the save: a Part 1 run's consumables,
	/// or the Part 3 item list. Also moves the slots to the table edge outside battle and deals the
	/// hammer, when the scene has one, for the length of a battle.
	/// </summary>
	public class ItemsManager : Singleton<ItemsManager>
	{
		/// <summary>
		/// The names of the items held, in slot order. Removing a name here removes the item.
		/// </summary>
		public virtual List<string> SaveDataItemsList
		{
			get
			{
				if (SaveManager.SaveFile.IsPart3)
				{
					return Part3SaveData.Data.items;
				}
				return RunState.Run.consumables;
			}
		}

		/// <summary>
		/// Every slot this manager owns, a new list on each read.
		/// </summary>
		public virtual List<ItemSlot> Slots
		{
			get
			{
				List<ItemSlot> list = new List<ItemSlot>(this.consumableSlots);
				if (this.hammerSlot != null)
				{
					list.Add(this.hammerSlot);
				}
				return list;
			}
		}

		private void Start()
		{
			this.UpdateItems(false);
		}

		/// <summary>
		/// Items still held stay where they are; items no longer held are removed, and newly held
		/// ones fill the empty slots in list order. Without animateIn new items appear at rest.
		/// </summary>
		public virtual void UpdateItems(bool animateIn = true)
		{
			List<string> toPlace = new List<string>(this.SaveDataItemsList);
			foreach (ConsumableItemSlot slot in this.consumableSlots)
			{
				if (slot.Item != null)
				{
					if (slot.Item.Data != null && toPlace.Contains(slot.Item.Data.name))
					{
						toPlace.Remove(slot.Item.Data.name);
					}
					else
					{
						slot.DestroyItem();
					}
				}
			}
			// Names with no item data are dropped rather than given a slot.
			toPlace.RemoveAll((string x) => ItemsUtil.GetConsumableByName(x) == null);
			foreach (ConsumableItemSlot slot in this.consumableSlots)
			{
				if (slot.Item == null && toPlace.Count > 0)
				{
					slot.CreateItem(toPlace[0], !animateIn);
					if (animateIn)
					{
						slot.Item.PlayEnterAnimation(false);
					}
					toPlace.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Removes one entry with this name from the save's item list.
		/// </summary>
		public void RemoveItemFromSaveData(string itemName)
		{
			this.SaveDataItemsList.Remove(itemName);
		}

		public void SetSlotsInteractable(bool interactable)
		{
			foreach (ItemSlot slot in this.Slots)
			{
				slot.SetEnabled(interactable);
			}
		}

		/// <summary>
		/// At the edge each slot rests at its original local position plus edgeOffset; otherwise
		/// back at its original position. The move takes 0.25 s unless immediate.
		/// </summary>
		public void SetSlotsAtEdge(bool atEdge, bool immediate = false)
		{
			foreach (ItemSlot slot in this.Slots)
			{
				Vector3 target = atEdge ? (slot.OriginalLocalPos + this.edgeOffset) : slot.OriginalLocalPos;
				if (immediate)
				{
					slot.transform.localPosition = target;
				}
				else
				{
					Tween.LocalPosition(slot.transform, target, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				}
			}
		}

		public void OnBattleStart()
		{
			if (this.hammerSlot != null)
			{
				this.hammerSlot.InitializeHammer();
			}
		}

		public virtual void OnBattleEnd()
		{
			if (this.hammerSlot != null && this.hammerSlot.Item != null)
			{
				this.hammerSlot.CleanupHammer();
			}
		}

		[SerializeField]
		protected List<ConsumableItemSlot> consumableSlots = new List<ConsumableItemSlot>();

		/// <summary>
		/// Only scenes with a hammer set this; the hammer is there during battles only.
		/// </summary>
		[SerializeField]
		private HammerItemSlot hammerSlot;

		[SerializeField]
		private Vector3 edgeOffset = new Vector3(0f, 0f, -1f);
	}
}
