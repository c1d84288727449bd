namespace DiskCardGame
{
	/// <summary>
	/// A holo map node where a deck card is made into a transformer in the disk drive.
	/// </summary>
	public class CreateTransformerNodeData : SpecialNodeData
	{
	}
}
