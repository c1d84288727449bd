using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class RoomTests : RunTest
    {
        [Fact]
        public void ACabinObjectShowsItsCursorOnlyFromItsZoneAndDirection()
        {
            CabinInteractable clock = null;
            Cabin c = Cabin.Build(b =>
            {
                clock = Cabin.Add<CabinInteractable>("Clock", b.Seat);
                Set(clock, "cursorType", CursorType.Inspect);
            }).EnterFirstPerson();

            Assert.Equal(CursorType.Inspect, Cabin.Hover(clock));
            Cabin.Press(KeyCode.RightArrow);
            Assert.Equal(CursorType.Default, Cabin.Hover(clock));
            Cabin.Press(KeyCode.W);
            Cabin.Press(KeyCode.LeftArrow);
            Assert.Equal(CursorType.Default, Cabin.Hover(clock));
            AssertNoEngineErrors();
        }

        private static CubeChestInteractable Chest(Cabin b, Animator anim, MeshRenderer lid)
        {
            CubeChestInteractable chest = Cabin.Add<CubeChestInteractable>("CubeChest", b.Seat);
            Set(chest, "openedStoryEvent", StoryEvent.FactoryChestOpened1);
            Set(chest, "anim", anim);
            Set(chest, "lidRenderer", lid);
            return chest;
        }

        [Fact]
        public void TheCubeChestOpensOnceAndIsOpenAgainWhenTheRoomLoadsAnew()
        {
            CubeChestInteractable chest = null;
            Animator anim = null;
            MeshRenderer lid = null;
            Cabin c = Cabin.Build(b =>
            {
                anim = Cabin.Obj("ChestModel").AddComponent<Animator>();
                lid = Cabin.Obj("Lid").AddComponent<MeshRenderer>();
                lid.sharedMaterials = new[] { new Material(), new Material() };
                lid.sharedMaterials[1].EnableKeyword("_EMISSION");
                chest = Chest(b, anim, lid);
            }).EnterFirstPerson();

            Cabin.Click(chest);
            Assert.Equal("open", anim.CurrentStateName);
            Assert.Equal(0f, anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.FactoryChestOpened1));
            Assert.False(chest.Enabled);
            Assert.False(lid.materials[1].IsKeywordEnabled("_EMISSION"));

            Animator reloaded = null;
            EngineHost.Build(() => Chest(c, reloaded = Cabin.Obj("ChestModel2").AddComponent<Animator>(), lid));
            EngineHost.RunFrame();
            Assert.Equal("open", reloaded.CurrentStateName);
            Assert.Equal(1f, reloaded.GetCurrentAnimatorStateInfo(0).normalizedTime);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheMushroomIsHitTheEyeballStopsUnderTheCursorAndTheStinkbugGlitchesAway()
        {
            MushroomInteractable mushroom = null;
            EyeballInteractable eyeball = null;
            StinkbugInteractable stinkbug = null;
            Cabin c = Cabin.Build(b =>
            {
                mushroom = Cabin.Add<MushroomInteractable>("Mushroom", b.Seat);
                Set(mushroom, "anim", Cabin.Child<Animator>("Cap", mushroom));
                eyeball = Cabin.Add<EyeballInteractable>("Eyeball", b.Seat);
                eyeball.gameObject.AddComponent<Rigidbody>().velocity = Vector3.one;
                stinkbug = Cabin.Add<StinkbugInteractable>("Stinkbug", b.Seat);
                stinkbug.gameObject.AddComponent<MeshRenderer>();
            }).EnterFirstPerson();

            Cabin.Click(mushroom);
            Assert.Equal("hit", Get<Animator>(mushroom, "anim").CurrentStateName);
            Assert.Equal(CursorType.Default, Cabin.Hover(eyeball));
            Assert.Equal(Vector3.zero, eyeball.GetComponent<Rigidbody>().velocity);
            Cabin.Click(stinkbug);
            EngineHost.RunSeconds(0.3f);
            Assert.False(stinkbug.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void EachClickSpinsTheGlobeOnToItsNextFace()
        {
            GlobeInteractable globe = null;
            Cabin.Build(b =>
            {
                globe = Cabin.Add<GlobeInteractable>("Globe", b.Seat);
                Set(globe, "globe", Cabin.Obj("Sphere", globe.transform).transform);
            }).EnterFirstPerson();

            Transform sphere = Get<Transform>(globe, "globe");
            Cabin.Click(globe);
            EngineHost.RunSeconds(5f);
            Assert.Equal(180f, sphere.localEulerAngles.y, 0);
            Cabin.Click(globe);
            EngineHost.RunSeconds(5f);
            Assert.Equal(270f, sphere.localEulerAngles.y, 0);
            AssertNoEngineErrors();
        }
    }
}
