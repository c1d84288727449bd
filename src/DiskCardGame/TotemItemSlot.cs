/*
 * Item slot that holds a totem and highlights it while the cursor rests on it.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class TotemItemSlot : ItemSlot
	{
		public void CreateItem(TotemDefinition totemDefinition, bool skipDropAnimation = false)
		{
			// Builds the full item data from the definition's top and bottom pieces.
			this.CreateItem(new TotemItemData
			{
				top = totemDefinition.MakeTop(),
				bottom = totemDefinition.MakeBottom()
			}, skipDropAnimation);
		}

		public override void CreateItem(ItemData data, bool skipDropAnimation = false)
		{
			base.CreateItem(data, skipDropAnimation);
			// The slot is enabled only when real data was given; a null item leaves it as it is.
			if (data != null)
			{
				this.SetEnabled(true);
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
