namespace DiskCardGame
{
	/// <summary>
	/// Starts the feast that ends a won run.
	/// </summary>
	public class VictoryFeastNodeData : SpecialNodeData
	{
	}
}
