/*
 * Two figurine values; Squirrel is 0, so it is the default.
 */
namespace DiskCardGame
{
    public enum SidePileFigurine
    {
        Squirrel,
        Bee
    }
}
