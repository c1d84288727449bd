/*
 * Card trait values numbered from 0; None is the default, and NUM_TRAITS equals 22, the number of
 * entries before it including None.
 */
namespace DiskCardGame
{
    public enum Trait
    {
        None,
        EatsWarrens,
        FeedsStoat,
        LikesHoney,
        Wolf,
        Bear,
        Juvenile,
        ProtectsCub,
        Undead,
        Structure,
        Blind,
        Ant,
        Terrain,
        Pelt,
        Uncuttable,
        SatisfiesRingTrial,
        Giant,
        Gem,
        Fused,
        KillsSurvivors,
        Goat,
        DeathcardCreationNonOption,
        NUM_TRAITS
    }
}
