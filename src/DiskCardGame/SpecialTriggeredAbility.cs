/*
 * Members are numbered from 0 in declaration order, so NUM_ABILITIES is 25; the EMPTY entries hold
 * values 2 through 5, and removing any of them would renumber Ant (6) and everything after.
 */
namespace DiskCardGame
{
    public enum SpecialTriggeredAbility
    {
        None,
        Cat,
        EMPTY3,
        EMPTY4,
        EMPTY5,
        EMPTY6,
        Ant,
        RandomCard,
        Lammergeier,
        TalkingCardChooser,
        PackMule,
        Mirror,
        BellProximity,
        CagedWolf,
        TrapSpawner,
        GiantCard,
        GiantMoon,
        GreenMage,
        JerseyDevil,
        Daus,
        BountyHunter,
        BrokenCoinLeft,
        BrokenCoinRight,
        CardsInHand,
        Ouroboros,
        NUM_ABILITIES
    }
}
