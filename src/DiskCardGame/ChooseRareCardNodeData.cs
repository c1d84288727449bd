namespace DiskCardGame
{
	/// <summary>
	/// Queued after a boss battle: the player takes one of three rare cards.
	/// </summary>
	public class ChooseRareCardNodeData : SpecialNodeData
	{
	}
}
