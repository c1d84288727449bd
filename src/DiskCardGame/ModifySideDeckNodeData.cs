namespace DiskCardGame
{
	/// <summary>
	/// A holo map node that adds a sigil to the side deck cards; with addConduitAbility set it
	/// gives the conduit sigil instead of offering a choice.
	/// </summary>
	public class ModifySideDeckNodeData : SpecialNodeData
	{
		public bool addConduitAbility;
	}
}
