/// <summary>
/// The four facing directions, clockwise from North, so turning right adds 1 and the opposite
/// direction is 2 away.
/// </summary>
public enum LookDirection
{
    North,
    East,
    South,
    West
}
