/*
 * An item slot whose item can be picked while Selectable is set. The slot highlights the item
 * while the cursor is over it and clears the highlight when the cursor leaves or interaction is
 * turned off.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class SelectableItemSlot : ItemSlot
	{
		public override CursorType CursorType
		{
			get
			{
				return (!(this.Item != null) || !this.Selectable) ? CursorType.Default : CursorType.Pickup;
			}
		}

		public bool Selectable { get; set; }

		public override void CreateItem(ItemData data, bool skipDropAnimation = false)
		{
			base.CreateItem(data, skipDropAnimation);
			// Every new item makes the slot selectable again, and totems also play their selection
			// presentation and get an interactable icon.
			this.Selectable = true;
			if (this.Item != null && this.Item is Totem)
			{
				Totem totem = this.Item as Totem;
				base.StartCoroutine(totem.PresentAsSelection());
				totem.SetIconInteractable(true);
			}
		}

		protected override void OnCursorEnter()
		{
			if (this.Item != null)
			{
				this.Item.ShowHighlighted(true, false);
			}
		}

		protected override void OnCursorStay()
		{
			if (this.Item != null)
			{
				this.Item.ShowHighlighted(true, false);
			}
		}

		protected override void OnCursorExit()
		{
			if (this.Item != null)
			{
				this.Item.ShowHighlighted(false, false);
			}
		}

		protected override void OnInteractionDisabled()
		{
			if (this.Item != null)
			{
				this.Item.ShowHighlighted(false, false);
			}
		}
	}
}
