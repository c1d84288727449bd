/*
 * Stat icon values with None as the default; NUM_ICONS equals 7.
 */
namespace DiskCardGame
{
    public enum SpecialStatIcon
    {
        None,       // 0
        Ants,
        Bones,
        Mirror,
        Bell,
        GreenGems,
        CardsInHand,
        NUM_ICONS
    }
}
