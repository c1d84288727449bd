namespace DiskCardGame
{
    /// <summary>
    /// What a totem bottom does. Totem adds the DiskCardGame class with the same name as the
    /// value, so each value needs such a class.
    /// </summary>
    public enum TotemEffect
    {
        CardGainAbility
    }
}
