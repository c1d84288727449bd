namespace DiskCardGame
{
	/// <summary>
	/// A holo map node where a deck card gains power and dies for good when it dies.
	/// </summary>
	public class OverclockCardNodeData : SpecialNodeData
	{
	}
}
