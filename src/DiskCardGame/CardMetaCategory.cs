/*
 * Card categories numbered from zero; NUM_CATEGORIES equals six, the entries before it.
 */
namespace DiskCardGame
{
    public enum CardMetaCategory
    {
        ChoiceNode,
        TraderOffer,
        Part3Random,
        Rare,
        GBCPack,
        GBCPlayable,
        NUM_CATEGORIES
    }
}
