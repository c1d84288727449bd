namespace DiskCardGame
{
    /// <summary>
    /// Gem colours. Callers loop over values 0 to 2, so these three must stay first and in this
    /// order, matching GainGemGreen, GainGemOrange and GainGemBlue.
    /// </summary>
    public enum GemType
    {
        Green,
        Orange,
        Blue
    }
}
