namespace DiskCardGame
{
    /// <summary>
    /// The holographic weapon a disk card shows when it attacks. The value indexes the weapon lists
    /// of DiskCardAnimationController, so those lists follow this order.
    /// </summary>
    public enum DiskCardWeapon
    {
        Default,
        SMG,
        Sniper
    }
}
