namespace DiskCardGame
{
    /// <summary>
    /// What a rulebook page range is filled with.
    /// </summary>
    public enum PageRangeType
    {
        Unique,
        Abilities,
        StatIcons,
        Boons,
        Items
    }
}
