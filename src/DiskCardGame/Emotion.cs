namespace DiskCardGame
{
    /// <summary>
    /// The mood of a spoken line. Dialogue codes name values by their text ("[e:Anger]"), and None
    /// marks a face that has not been set yet.
    /// </summary>
    public enum Emotion
    {
        Neutral,
        Anger,
        Curious,
        Laughter,
        None
    }
}
