/*
 * Ability categories numbered from zero; NUM_CATEGORIES equals 8, and None, placed after it, is 9.
 */
namespace DiskCardGame
{
    public enum AbilityMetaCategory
    {
        Part1Rulebook,
        Part1Modular,
        Part3Rulebook,
        Part3Modular,
        BountyHunter,
        GrimoraRulebook,
        MagnificusRulebook,
        Part3BuildACard,
        NUM_CATEGORIES,
        None
    }
}
