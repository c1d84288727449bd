/*
 * Sets up the friend card creator with two friends and takes cards until it returns null. The test
 * checks the names in order, an energy cost of half the stat points rounded down (5 gives 2, 8
 * gives 4), at most three abilities, and that every ability is in the BountyHunter meta category.
 */
using DiskCardGame;
using Xunit;

namespace Tests.Run
{
    public class FriendCardTests : EngineTest
    {
        [Theory]
        [InlineData(5, 2)]
        [InlineData(8, 4)]
        public void FriendsBecomeNamedCardsWithRandomSigilsAndEnergyOfHalfTheirStatPoints(int statPoints, int energy)
        {
            FriendCardCreator.Initialize(2);

            CardInfo first = FriendCardCreator.NextFriendToCard(statPoints);
            CardInfo second = FriendCardCreator.NextFriendToCard(statPoints);

            Assert.Equal("Friend 1", first.DisplayedNameEnglish);
            Assert.Equal("Friend 2", second.DisplayedNameEnglish);
            Assert.Equal(energy, first.EnergyCost);
            Assert.InRange(first.Abilities.Count, 0, 3);
            Assert.All(first.Abilities, a => Assert.Contains(AbilityMetaCategory.BountyHunter, AbilitiesUtil.GetInfo(a).metaCategories));
            Assert.Null(FriendCardCreator.NextFriendToCard(statPoints));
        }
    }
}
