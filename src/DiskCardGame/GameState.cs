namespace DiskCardGame
{
    /// <summary>
    /// The mode the game flow is in: on the map, walking in first person, in a card battle or in a
    /// special card sequence.
    /// </summary>
    public enum GameState
    {
        Map,
        FirstPerson3D,
        CardBattle,
        SpecialCardSequence
    }
}
