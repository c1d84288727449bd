using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class WalkTests : RunTest
    {
        [Fact]
        public void LookingDownFromTheMapStandsThePlayerUpAndTheKeysTurnAndWalk()
        {
            Cabin c = Cabin.Build().EnterFirstPerson();
            Assert.True(c.Player.enabled);
            Assert.Equal(new Vector3(0f, 9.5f, 0f), c.Player.transform.position);

            Cabin.Press(KeyCode.RightArrow);
            Assert.Equal(LookDirection.East, c.Player.LookDirection);
            Assert.Equal(90f, c.Player.transform.eulerAngles.y, 1);
            Cabin.Press(KeyCode.UpArrow);
            Assert.Equal(c.Hall, c.Player.CurrentZone);
            Cabin.Press(KeyCode.A);
            Assert.Equal(c.Corner, c.Player.CurrentZone);
            Assert.Equal(new Vector3(10f, 9.5f, 10f), c.Player.transform.position);
            AssertNoEngineErrors();
        }
    }
}
