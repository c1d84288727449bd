namespace DiskCardGame
{
	/// <summary>
	/// Queued once the player's eye is gone: the player chooses a new eyeball.
	/// </summary>
	public class ChooseEyeballNodeData : SpecialNodeData
	{
	}
}
