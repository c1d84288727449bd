namespace DiskCardGame
{
	/// <summary>
	/// A holo map node where a card is recycled to build a new one.
	/// </summary>
	public class BuildACardNodeData : SpecialNodeData
	{
	}
}
