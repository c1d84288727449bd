namespace DiskCardGame
{
	/// <summary>
	/// A holo map node that gives a deck card a new sigil.
	/// </summary>
	public class AddCardAbilityNodeData : SpecialNodeData
	{
	}
}
