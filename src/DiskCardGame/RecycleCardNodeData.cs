namespace DiskCardGame
{
	/// <summary>
	/// A holo map node where a deck card is recycled for currency.
	/// </summary>
	public class RecycleCardNodeData : SpecialNodeData
	{
	}
}
