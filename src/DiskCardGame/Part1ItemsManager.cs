using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// The Part 1 items manager. Besides the consumables it shows the run's totem in the totem
	/// slot.
	/// </summary>
	public class Part1ItemsManager : ItemsManager
	{
		/// <summary>
		/// Null when the registered ItemsManager is not a Part1ItemsManager.
		/// </summary>
		public new static Part1ItemsManager Instance
		{
			get
			{
				return Singleton<ItemsManager>.Instance as Part1ItemsManager;
			}
		}

		/// <summary>
		/// The totems on the table, none or one.
		/// </summary>
		public List<Totem> Totems
		{
			get
			{
				List<Totem> list = new List<Totem>();
				if (this.totemSlot != null && this.totemSlot.Item != null)
				{
					list.Add(this.totemSlot.Item as Totem);
				}
				return list;
			}
		}

		public override List<ItemSlot> Slots
		{
			get
			{
				List<ItemSlot> slots = base.Slots;
				if (this.totemSlot != null)
				{
					slots.Add(this.totemSlot);
				}
				return slots;
			}
		}

		/// <summary>
		/// The slot shows the run's first totem; a totem built from another definition is
		/// replaced, and the slot is emptied when the run has none.
		/// </summary>
		public override void UpdateItems(bool animateIn = true)
		{
			base.UpdateItems(animateIn);
			if (this.totemSlot == null)
			{
				return;
			}
			if (RunState.Run.totems.Count == 0)
			{
				if (this.totemSlot.Item != null)
				{
					this.totemSlot.DestroyItem();
				}
				return;
			}
			TotemDefinition definition = RunState.Run.totems[0];
			Totem current = this.totemSlot.Item as Totem;
			if (current == null || current.TotemItemData.top.prerequisites.tribe != definition.tribe || current.TotemItemData.bottom.effectParams.ability != definition.ability)
			{
				this.totemSlot.CreateItem(definition, !animateIn);
			}
		}

		/// <summary>
		/// The totem forgets which cards it has shown off, so the next battle shows them again.
		/// </summary>
		public override void OnBattleEnd()
		{
			base.OnBattleEnd();
			foreach (Totem totem in this.Totems)
			{
				totem.TriggerReceiver.OnBattleEnd();
			}
		}

		[SerializeField]
		private TotemItemSlot totemSlot;
	}
}
