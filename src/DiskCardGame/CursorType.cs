namespace DiskCardGame
{
    /// <summary>
    /// Cursor sprite shown over an interactable. InteractionCursor uses the value as an index into
    /// its sprite lists, so Default must stay first.
    /// </summary>
    public enum CursorType
    {
        Default,
        Point,
        Pickup,
        Place,
        Inspect,
        Rotate,
        MoveUp,
        MoveDown,
        Hammer,
        Pickaxe,
        Scissors,
        Slap,
        Zoom,
        CannotGrab
    }
}
