namespace DiskCardGame
{
    /// <summary>
    /// The resources a card cost can be paid in.
    /// </summary>
    public enum ResourceType
    {
        Blood,
        Bone,
        Energy,
        Gems
    }
}
