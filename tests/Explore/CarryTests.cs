using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class CarryTests : RunTest
    {
        [Fact]
        public void AShelfItemIsPickedUpCarriedAndPlacedBack()
        {
            HoldableInteractable key = null;
            Cabin c = Cabin.Build(b => key = Cabin.ShelfItem<HoldableInteractable>("Key", b.Seat, LookDirection.East)).EnterFirstPerson();
            ShelfInteractable shelf = key.transform.parent.GetComponent<ShelfInteractable>();
            Assert.Equal(key, shelf.CurrentHoldable);
            Assert.Equal(CursorType.Default, Cabin.Hover(key));

            Cabin.Press(KeyCode.RightArrow);
            Assert.Equal(CursorType.Pickup, Cabin.Hover(key));
            Cabin.Click(key);
            Assert.Equal(key, c.Player.ItemHolder.Holdable);
            Assert.Equal(c.Player.transform.Find("HeldItem"), key.transform.parent);
            Assert.True(shelf.CurrentHoldable == null && shelf.Enabled);

            Assert.Equal(CursorType.Place, Cabin.Hover(shelf));
            Cabin.Click(shelf);
            Assert.Null(c.Player.ItemHolder.Holdable);
            Assert.Equal(shelf.transform, key.transform.parent);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(typeof(HoldableBeeFigurine), StoryEvent.BeeFigurineFound)]
        [InlineData(typeof(HoldableCandleArm), StoryEvent.CandleArmFound)]
        [InlineData(typeof(HoldableCloverPot), StoryEvent.CloverFound)]
        public void APaintingRewardCarriedToTheTableIsRedeemed(System.Type type, StoryEvent found)
        {
            HoldableInteractable reward = null;
            Cabin c = Cabin.Build(b => reward = (HoldableInteractable)typeof(Cabin).GetMethod("ShelfItem").MakeGenericMethod(type)
                .Invoke(null, new object[] { "Reward", b.Seat, LookDirection.East })).EnterFirstPerson();
            int lives = RunState.Run.playerLives;

            Cabin.Press(KeyCode.RightArrow);
            Cabin.Click(reward);
            c.ReturnToTable();

            Assert.True(StoryEventsData.EventCompleted(found));
            Assert.Null(c.Player.ItemHolder.Holdable);
            Assert.True(reward == null);
            Assert.Equal(found == StoryEvent.CandleArmFound ? 3 : 2, RunState.Run.maxPlayerLives);
            Assert.Equal(found == StoryEvent.CandleArmFound ? lives + 1 : lives, RunState.Run.playerLives);
            AssertNoEngineErrors();
        }
    }
}
