namespace DiskCardGame
{
	/// <summary>
	/// A holo map node where a deck card is gemified in the disk drive.
	/// </summary>
	public class AttachGemNodeData : SpecialNodeData
	{
	}
}
