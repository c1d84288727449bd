namespace DiskCardGame
{
    /// <summary>
    /// How hard a card is to understand. Vanilla is 0, so a card without a complexity counts as
    /// learned from the start.
    /// </summary>
    public enum CardComplexity
    {
        Vanilla,
        Intermediate,
        Advanced
    }
}
