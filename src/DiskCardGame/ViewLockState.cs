namespace DiskCardGame
{
    /// <summary>
    /// Whether the player may change the view with the look keys.
    /// </summary>
    public enum ViewLockState
    {
        Unlocked,
        Locked
    }
}
