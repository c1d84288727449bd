using System.Collections.Generic;
using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class LightTests : RunTest
    {
        private static ExplorableAreaManager.CabinObjectTransition Lamp(ExplorableAreaManager room)
        {
            ExplorableAreaManager.CabinObjectTransition lamp = new ExplorableAreaManager.CabinObjectTransition
            {
                obj = Cabin.Child<Light>("Lamp", room).gameObject,
                activeDuringExploration = true,
                explorationPosition = Vector3.up * 5f,
                isLight = true,
                explorationIntensity = 2f,
            };
            room.objectTransitions.Add(lamp);
            return lamp;
        }

        [Fact]
        public void TheCabinLightsFollowTheRegionAtTheTableAndSwitchToTheRoomLayoutInFirstPerson()
        {
            ExplorableAreaManager.CabinObjectTransition lamp = null;
            Cabin c = Cabin.Build(b =>
            {
                lamp = Lamp(b.Room);
                Set(b.Room, "explorationTableLightColor", Color.gray);
            });
            EngineHost.RunFrame();
            Assert.Equal(RunState.CurrentMapRegion.boardLightColor, c.Room.HangingLight.color);
            Assert.False(lamp.obj.activeSelf);

            c.EnterFirstPerson();
            Assert.Equal(Color.gray, c.Room.HangingLight.color);
            Assert.True(lamp.obj.activeSelf);
            Assert.Equal(Vector3.up * 5f, lamp.obj.transform.localPosition);
            Assert.Equal(2f, lamp.obj.GetComponent<Light>().intensity);

            c.ReturnToTable();
            Assert.Equal(RunState.CurrentMapRegion.cardsLightColor, Get<Light>(c.Room, "hangingCardsLight").color);
            Assert.False(lamp.obj.activeSelf);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void TheCryptStartsInTheRoomLayoutUntilGrimoraIsReached(bool reachedTable, bool lampOn)
        {
            if (reachedTable)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.GrimoraReachedTable);
            }
            ExplorableAreaManager.CabinObjectTransition lamp = null;
            CryptManager crypt = Make<CryptManager>("Crypt", m =>
            {
                lamp = Lamp(m);
                Set(m, "hangingLight", Cabin.Child<Light>("Hanging", m));
                Set(m, "hangingCardsLight", Cabin.Child<Light>("HangingCards", m));
                Set(m, "mainLightColor", Color.gray);
            });
            EngineHost.RunFrame();
            Assert.Equal(lampOn, lamp.obj.activeSelf);
            Assert.Equal(Color.gray, crypt.HangingLight.color);
            AssertNoEngineErrors();
        }
    }
}
