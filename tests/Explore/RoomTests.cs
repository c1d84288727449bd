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
        public void TheMushroomIsHitAndTheEyeballStopsUnderTheCursor()
        {
            MushroomInteractable mushroom = null;
            EyeballInteractable eyeball = null;
            Cabin c = Cabin.Build(b =>
            {
                mushroom = Cabin.Add<MushroomInteractable>("Mushroom", b.Seat);
                Set(mushroom, "anim", Cabin.Child<Animator>("Cap", mushroom));
                eyeball = Cabin.Add<EyeballInteractable>("Eyeball", b.Seat);
                eyeball.gameObject.AddComponent<Rigidbody>().velocity = Vector3.one;
            }).EnterFirstPerson();

            Cabin.Click(mushroom);
            Assert.Equal("hit", Get<Animator>(mushroom, "anim").CurrentStateName);
            Assert.Equal(CursorType.Default, Cabin.Hover(eyeball));
            Assert.Equal(Vector3.zero, eyeball.GetComponent<Rigidbody>().velocity);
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

        [Fact]
        public void SmallPropsGlitchShowTheDroneAfterFiveRunsAndPlayOnTheirZoneEvents()
        {
            for (int i = 0; i < 5; i++)
            {
                SaveManager.SaveFile.pastRuns.Add(new RunState());
            }
            StinkbugInteractable stinkbug = null;
            PhotographerDroneEvent drone = null;
            TriggerAnimationEvent crow = null;
            Cabin c = Cabin.Build(b =>
            {
                stinkbug = Cabin.Add<StinkbugInteractable>("Stinkbug", b.Seat);
                stinkbug.gameObject.AddComponent<MeshRenderer>();
                drone = Cabin.Add<PhotographerDroneEvent>("Drone", b.Hall);
                Set(drone, "anim", Cabin.Obj("DroneAnim", drone.transform));
                crow = Cabin.Add<TriggerAnimationEvent>("Crow", b.Hall);
                Set(crow, "anim", Cabin.Child<Animator>("CrowAnim", crow));
                Set(crow, "animationName", "fly");
                Set(crow, "timeToDestroy", 1f);
                TriggerEyesAnimated eyes = Cabin.Add<TriggerEyesAnimated>("Eyes", b.Seat);
                b.Hall.events.Add(new NavigationEvent { triggerOnEnter = true, eventToTrigger = drone.OnEnteredNavZone });
                b.Hall.events.Add(new NavigationEvent { triggerOnLook = true, direction = LookDirection.North, eventToTrigger = crow.PlayAnimation });
                b.Seat.events.Add(new NavigationEvent { triggerOnLook = true, direction = LookDirection.East, eventToTrigger = eyes.AnimateEyes });
            }).EnterFirstPerson();
            Animator crowAnim = Get<Animator>(crow, "anim");

            Cabin.Click(stinkbug);
            EngineHost.RunSeconds(0.3f);
            Assert.False(stinkbug.gameObject.activeSelf);
            Assert.True(Get<GameObject>(drone, "anim").activeSelf);
            Cabin.Press(KeyCode.RightArrow);
            Assert.True(Get<Animator>(LeshyAnimationController.Instance, "eyesAnim").GetBool("animated"));
            Cabin.Press(KeyCode.W);
            Assert.False(Get<GameObject>(drone, "anim").activeSelf);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.PhotoDroneSeenInCabin));
            Cabin.Press(KeyCode.LeftArrow);
            Assert.Equal("fly", crowAnim.CurrentStateName);
            EngineHost.RunSeconds(1f);
            Assert.True(crowAnim == null);

            Transform candles = CandleHolder.Instance.transform;
            Vector3 rest = candles.position;
            Cabin.Obj("TableAnim").AddComponent<TableAnimationKeyframeEvents>().ThumpTableHeavy();
            EngineHost.RunFrames(3);
            Assert.NotEqual(rest, candles.position);
            AssertNoEngineErrors();
        }
    }
}
