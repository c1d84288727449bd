using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// Looks up consumable item data, loaded once from the item data folder, by asset name.
	/// </summary>
	public static class ItemsUtil
	{
		/// <summary>
		/// Every ConsumableItemData under Data/Items, in load order.
		/// </summary>
		public static List<ConsumableItemData> AllConsumables
		{
			get
			{
				return ScriptableObjectLoader<ConsumableItemData>.AllData;
			}
		}

		/// <summary>
		/// Null when no consumable has that name.
		/// </summary>
		public static ConsumableItemData GetConsumableByName(string name)
		{
			return ItemsUtil.AllConsumables.Find((ConsumableItemData x) => x.name == name);
		}
	}
}
