namespace DiskCardGame
{
	/// <summary>
	/// A holo map node that shows an item and, once taken, records it as unlocked.
	/// </summary>
	public class UnlockPart3ItemNodeData : SpecialNodeData
	{
		public Part3SaveData.ItemUnlock itemUnlock;
	}
}
