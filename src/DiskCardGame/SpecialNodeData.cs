namespace DiskCardGame
{
	/// <summary>
	/// Data of a node that starts an event rather than a battle. Arriving at one switches to the
	/// SpecialCardSequence state, and SpecialNodeHandler runs the event for its type.
	/// </summary>
	public class SpecialNodeData : NodeData
	{
	}
}
