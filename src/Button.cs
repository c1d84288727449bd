/// <summary>
/// The game's abstract input buttons. InputButtons maps each to keys, mouse buttons and gamepad
/// buttons.
/// </summary>
public enum Button
{
    None,
    Select,
    AltSelect,
    Cancel,
    Menu,
    AltMenu,
    EndTurn,
    LookUp,
    LookDown,
    LookLeft,
    LookRight,
    DirUp,
    DirDown,
    DirLeft,
    DirRight,
    Scroll,
    ScrollWheel
}
