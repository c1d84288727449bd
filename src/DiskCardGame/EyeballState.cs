namespace DiskCardGame
{
	/// <summary>
	/// The state of the player's eye during a run: Normal, Missing once the special dagger has
	/// taken it, or Wizard once the wizard eye has replaced it.
	/// </summary>
	public enum EyeballState
	{
		Normal,
		Missing,
		Wizard
	}
}
