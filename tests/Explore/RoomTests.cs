/*
 * Exercises cabin props, lights and first-person effects inside the engine harness. Most tests
 * build a cabin through Cabin.Build with a setup callback, use the SceneWiring helpers Set, Get
 * and Wire to fill and read component fields, and enter first person. Input then goes through
 * Cabin.Press, Cabin.Click and Cabin.Hover, and simulated time advances through EngineHost.
 * Assertions read animator states, story events, object activity and light colors. The Chest and
 * Lamp builders attach a component to a room and return it, so a test can rebuild or inspect it
 * later.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Explore
{
    public class RoomTests : EngineTest
    {
        [Fact]
        public void ACabinObjectShowsItsCursorOnlyFromItsZoneAndDirection()
        {
            // Assigned inside the build callback so the test keeps a handle to the clock once the
            // scene exists.
            CabinInteractable clock = null;
            // The clock sits in the Seat zone with the Inspect cursor, and the first hover is
            // expected to show it from the starting zone and facing.
            Cabin.Build(b => Set(clock = Cabin.Add<CabinInteractable>("Clock", b.Seat), "cursorType", CursorType.Inspect)).EnterFirstPerson();
            Assert.Equal(CursorType.Inspect, Cabin.Hover(clock));
            // Turning right keeps the player in the same zone but changes the facing, and that
            // alone drops the cursor back to Default.
            Cabin.Press(KeyCode.RightArrow);
            Assert.Equal(CursorType.Default, Cabin.Hover(clock));
            // W walks into another zone, and LeftArrow then undoes the earlier right turn; the
            // facing matches again but the zone does not, so the cursor stays Default.
            Cabin.Press(KeyCode.W);
            Cabin.Press(KeyCode.LeftArrow);
            Assert.Equal(CursorType.Default, Cabin.Hover(clock));
        }

        /// <summary>
        /// Adds a cube chest to the Seat zone with its story event and lid renderer, then wires it.
        /// It is called once in the first build and again to load the room anew, reusing the same
        /// lid so that lid's material state carries over between the two chests.
        /// </summary>
        private static CubeChestInteractable Chest(Cabin b, MeshRenderer lid)
        {
            CubeChestInteractable chest = Cabin.Add<CubeChestInteractable>("CubeChest", b.Seat);
            Set(chest, "openedStoryEvent", StoryEvent.FactoryChestOpened1);
            Set(chest, "lidRenderer", lid);
            return Wire(chest);
        }

        [Fact]
        public void TheCubeChestOpensOnceAndIsOpenAgainWhenTheRoomLoadsAnew()
        {
            CubeChestInteractable chest = null;
            MeshRenderer lid = null;
            Cabin c = Cabin.Build(b =>
            {
                lid = BattleScene.Obj("Lid").AddComponent<MeshRenderer>();
                // The lid gets two materials, and only the second starts with emission on, so the
                // test can see opening the chest turn that glow off.
                lid.sharedMaterials = new[] { new Material(), new Material() };
                lid.sharedMaterials[1].EnableKeyword("_EMISSION");
                chest = Chest(b, lid);
            }).EnterFirstPerson();
            Cabin.Click(chest);
            // The open state at normalized time 0 shows the open animation has only just started
            // from the click.
            Assert.Equal(new AnimatorStateInfo("open", 0f), Get<Animator>(chest, "anim").GetCurrentAnimatorStateInfo(0));
            // Opening records the story event, disables the chest so it cannot be clicked again,
            // and clears emission on the lid's second material.
            Assert.True(Cabin.Done(StoryEvent.FactoryChestOpened1) && !chest.Enabled && !lid.materials[1].IsKeywordEnabled("_EMISSION"));

            // A second chest built into the same cabin acts like a fresh room load while
            // FactoryChestOpened1 is already done.
            EngineHost.Build(() => chest = Chest(c, lid));
            EngineHost.RunFrame();
            // Normalized time 1 means the new chest jumped to the end of its open state instead of
            // playing the animation again.
            Assert.Equal(new AnimatorStateInfo("open", 1f), Get<Animator>(chest, "anim").GetCurrentAnimatorStateInfo(0));
            AssertNoEngineErrors();
        }

        [Fact]
        public void EachClickSpinsTheGlobeOnToItsNextFace()
        {
            GlobeInteractable globe = null;
            Cabin.Build(b => globe = Wire(Cabin.Add<GlobeInteractable>("Globe", b.Seat))).EnterFirstPerson();
            // Each click adds 90 degrees of yaw, so from the starting face the first click lands
            // on 180 and the second on 270.
            foreach (float face in new[] { 180f, 270f })
            {
                Cabin.Click(globe);
                // Five seconds gives the spin time to finish before the angle is read.
                EngineHost.RunSeconds(5f);
                // Precision 0 compares the angles rounded to whole degrees, which absorbs small
                // floating point drift from the rotation.
                Assert.Equal(face, Get<Transform>(globe, "globe").localEulerAngles.y, 0);
            }
            AssertNoEngineErrors();
        }

        [Fact]
        public void PropsAnswerClicksAndTheDroneShowsAfterFiveRunsUntilItsZoneIsEntered()
        {
            // Five past runs meet the condition this test relies on for the photographer drone to
            // show in the hall.
            SaveManager.SaveFile.pastRuns.AddRange(new[] { new RunState(), new RunState(), new RunState(), new RunState(), new RunState() });
            StinkbugInteractable stinkbug = null;
            MushroomInteractable mushroom = null;
            EyeballInteractable eyeball = null;
            PhotographerDroneEvent drone = null;
            TriggerAnimationEvent crow = null;
            Cabin.Build(b =>
            {
                stinkbug = Cabin.Add<StinkbugInteractable>("Stinkbug", b.Seat);
                stinkbug.gameObject.AddComponent<MeshRenderer>();
                mushroom = Wire(Cabin.Add<MushroomInteractable>("Mushroom", b.Seat));
                eyeball = Cabin.Add<EyeballInteractable>("Eyeball", b.Seat);
                // The eyeball starts moving, so the later zero-velocity check proves the cabin
                // stopped it.
                eyeball.gameObject.AddComponent<Rigidbody>().velocity = Vector3.one;
                drone = Wire(Cabin.Add<PhotographerDroneEvent>("Drone", b.Hall));
                crow = Cabin.Add<TriggerAnimationEvent>("Crow", b.Hall);
                Set(crow, "animationName", "fly");
                Set(Wire(crow), "timeToDestroy", 1f);
                // Entering the hall runs the drone's zone handler, looking north in the hall plays
                // the crow's fly animation, and looking east from the seat animates the eyes.
                b.Hall.events.Add(new NavigationEvent { triggerOnEnter = true, eventToTrigger = drone.OnEnteredNavZone });
                b.Hall.events.Add(new NavigationEvent { triggerOnLook = true, direction = LookDirection.North, eventToTrigger = crow.PlayAnimation });
                b.Seat.events.Add(new NavigationEvent { triggerOnLook = true, direction = LookDirection.East, eventToTrigger = Cabin.Add<TriggerEyesAnimated>("Eyes", b.Seat).AnimateEyes });
            }).EnterFirstPerson();
            // The crow's animator is captured now because the crow has a timeToDestroy of 1
            // second; afterwards only Unity's null comparison can show that it is gone.
            Animator crowAnim = Get<Animator>(crow, "anim");

            Cabin.Click(mushroom);
            Assert.Equal("hit", Get<Animator>(mushroom, "anim").CurrentStateName);
            Assert.True(Cabin.Hover(eyeball) == CursorType.Default && eyeball.GetComponent<Rigidbody>().velocity == Vector3.zero);
            Cabin.Click(stinkbug);
            EngineHost.RunSeconds(0.3f);
            // 0.3 seconds after the click the stinkbug is hidden. The drone's anim object is
            // active because five runs have passed and the hall has not been entered.
            Assert.True(!stinkbug.gameObject.activeSelf && Get<GameObject>(drone, "anim").activeSelf);
            // Facing east from the seat fires the eyes event, which sets the animated flag on the
            // eyes animator held by LeshyAnimationController.
            Cabin.Press(KeyCode.RightArrow);
            Assert.True(Get<Animator>(LeshyAnimationController.Instance, "eyesAnim").GetBool("animated"));
            // Walking into the hall fires the drone's enter handler, which hides the drone and
            // records PhotoDroneSeenInCabin.
            Cabin.Press(KeyCode.W);
            Assert.True(!Get<GameObject>(drone, "anim").activeSelf && Cabin.Done(StoryEvent.PhotoDroneSeenInCabin));
            // Turning left from east faces north inside the hall, which starts the crow's fly
            // animation.
            Cabin.Press(KeyCode.LeftArrow);
            Assert.Equal("fly", crowAnim.CurrentStateName);
            EngineHost.RunSeconds(1f);
            // A destroyed Unity object compares equal to null, so this shows the crow was removed
            // one second after flying.
            Assert.True(crowAnim == null);

            Vector3 rest = CandleHolder.Instance.transform.position;
            // A heavy table thump from the keyframe events is expected to move the candle holder
            // off its resting position within three frames.
            BattleScene.Obj("TableAnim").AddComponent<TableAnimationKeyframeEvents>().ThumpTableHeavy();
            EngineHost.RunFrames(3);
            Assert.NotEqual(rest, CandleHolder.Instance.transform.position);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Registers a light as an object transition on a room manager. The light is active during
        /// exploration, moves 5 units up and has intensity 2 there. The returned entry lets a test
        /// inspect the light at the table and in first person.
        /// </summary>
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
        public void TheCabinLightsFollowTheRegionAtTheTableAndTheRoomLayoutInFirstPerson()
        {
            ExplorableAreaManager.CabinObjectTransition lamp = null;
            Cabin c = Cabin.Build(b =>
            {
                lamp = Lamp(b.Room);
                Set(b.Room, "explorationTableLightColor", Color.gray);
            });
            // One frame lets the room apply the current map region's board light color at the
            // table, with exploration-only objects hidden.
            EngineHost.RunFrame();
            Assert.True(c.Room.HangingLight.color == RunState.CurrentMapRegion.boardLightColor && !lamp.obj.activeSelf);

            c.EnterFirstPerson();
            // In first person the hanging light takes the explorationTableLightColor set in the
            // build, and the lamp moves to its exploration position.
            Assert.True(c.Room.HangingLight.color == Color.gray && lamp.obj.activeSelf && lamp.obj.transform.localPosition == Vector3.up * 5f);
            Assert.Equal(2f, lamp.obj.GetComponent<Light>().intensity);

            // Back at the table, the cards light takes the region's cards color and the lamp is
            // hidden again.
            c.ReturnToTable();
            Assert.True(Get<Light>(c.Room, "hangingCardsLight").color == RunState.CurrentMapRegion.cardsLightColor && !lamp.obj.activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Before GrimoraReachedTable the crypt starts in its room layout, so the lamp is on; once
        /// the event is done it starts at the table and the lamp is off. The main light color
        /// applies in both cases.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void TheCryptStartsInTheRoomLayoutUntilGrimoraIsReached(bool reachedTable, bool lampOn)
        {
            if (reachedTable)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.GrimoraReachedTable);
            }
            CryptManager crypt = Make<CryptManager>("Crypt", m => Set(Wire(m), "mainLightColor", Color.gray));
            ExplorableAreaManager.CabinObjectTransition lamp = Lamp(crypt);
            EngineHost.RunFrame();
            Assert.True(lamp.obj.activeSelf == lampOn && crypt.HangingLight.color == Color.gray);
        }

        [Fact]
        public void AFirstPersonAnimationRidesOnThePixelCameraAndGoesAfterFiveSeconds()
        {
            // The heavy shake moves this CameraEffects object, and its local position is read to
            // detect the shaking.
            CameraEffects shaker = Make<CameraEffects>("CameraEffects");
            FirstPersonAnimationController player = Make<FirstPersonAnimationController>("Player", p => Set(p, "pixelCamera", Cabin.Child<Camera>("PixelCamera", p)));
            // Registers a prefab at the path the test expects PlayOneShotAnimation to load "Stab"
            // from, carrying a FirstPersonAnimatorObject.
            Resources.Register("Prefabs/FirstPersonAnimations/Stab", EngineHost.MakePrefab(BattleScene.Obj("Stab")).AddComponent<FirstPersonAnimatorObject>().gameObject);
            List<int> keyframes = new List<int>();

            // keyframes.Add is the callback, so every keyframe the animation reports lands in the
            // list.
            GameObject stab = player.PlayOneShotAnimation("Stab", keyframes.Add);
            Assert.Equal("PixelCamera", stab.transform.parent.name);
            // Calls the non-public keyframe handler through reflection with keyframe 2, as an
            // animation event would, to check that it forwards the number to the callback.
            typeof(FirstPersonAnimatorObject).GetMethod("OnCallbackKeyframe", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(stab.GetComponent<FirstPersonAnimatorObject>(), new object[] { 2 });
            Assert.Equal(new[] { 2 }, keyframes);
            stab.AddComponent<FirstPersonKeyframeEvents>().HeavyCameraShake();
            EngineHost.RunSeconds(0.1f);
            Assert.NotEqual(Vector3.zero, shaker.transform.localPosition);
            // 0.1 plus 4.95 seconds reaches the five-second lifetime, by which time the animation
            // object is destroyed and the shake has settled back to zero.
            EngineHost.RunSeconds(4.95f);
            Assert.True(stab == null && shaker.transform.localPosition == Vector3.zero);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheCannonsGlitchAwayAQuarterSecondApart()
        {
            List<Transform> cannons = null;
            // Three cannon parents, A, B and C, each created as a child carrying a MeshRenderer,
            // in the order they are expected to vanish.
            CannonTableEffects table = Make<CannonTableEffects>("Table", t => Set(t, "cannonParents", cannons = new[] { "A", "B", "C" }.Select(n => Cabin.Child<MeshRenderer>(n, t).transform).ToList()));
            table.StartCoroutine(table.GlitchOutCannons());
            EngineHost.RunSeconds(0.3f);
            // At 0.3 seconds only A is gone; with the quarter-second spacing, all three are gone
            // by 0.8 seconds.
            Assert.Equal(new[] { false, true, true }, cannons.ConvertAll(c => c.gameObject.activeSelf));
            EngineHost.RunSeconds(0.5f);
            Assert.DoesNotContain(true, cannons.ConvertAll(c => c.gameObject.activeSelf));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheFileBrowserStepsThroughItsFoldersToTheYesButton()
        {
            FileBrowserDeletionAnimation browser = Make<FileBrowserDeletionAnimation>("FileBrowser", b =>
            {
                Set(b, "browserAnim", b.gameObject.AddComponent<Animator>());
                Cabin.Parts(b, "folder1", "folder2", "folder3", "selectedFolderHighlight", "deletionPanel", "yesButtonHighlight");
            });
            // The order of this array fixes the six characters of each shown() string, with 1 for
            // active and 0 for inactive.
            string[] parts = { "folder1", "folder2", "folder3", "selectedFolderHighlight", "deletionPanel", "yesButtonHighlight" };
            System.Func<string> shown = () => string.Concat(parts.Select(p => Get<GameObject>(browser, p).activeSelf ? "1" : "0"));
            browser.StartCoroutine(browser.AnimationSequence());
            // 001000 means only folder3 is visible when the sequence starts.
            Assert.Equal("001000", shown());
            EngineHost.RunSeconds(2f);
            // After 2 seconds folder2 shows instead and the browser animator is in bounce_up.
            Assert.Equal("010000", shown());
            Assert.Equal("bounce_up", Get<Animator>(browser, "browserAnim").CurrentStateName);
            EngineHost.RunSeconds(3f);
            // At 5 seconds folder1 shows together with the selection highlight and the deletion
            // panel.
            Assert.Equal("100110", shown());
            EngineHost.RunSeconds(1.5f);
            // At 6.5 seconds the yes button highlight joins them.
            Assert.Equal("100111", shown());
            AssertNoEngineErrors();
        }
    }
}
