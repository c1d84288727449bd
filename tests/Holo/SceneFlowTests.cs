/*
 * Scene-level flow tests for the Part 3 table: the opening intro, the hand cuff before and after
 * the power cut, and two boss-triggered area sequencers. Each test first sets story and
 * progression flags. Where needed, it registers a map area carrying a special sequencer through
 * RegisterArea. It then loads the scene and drives key taps, clicks and time through EngineHost
 * until the expected views, game states, faces and story events appear. Every test ends with
 * AssertNoEngineErrors, so an error logged anywhere during a sequence fails it even when the state
 * checks pass.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class SceneFlowTests : HoloTest
    {
        [Fact]
        public void TheIntroPullsTheCameraBackThenOpensTheMapAndIsMarkedDone()
        {
            // Erasing the event makes the intro play instead of being skipped.
            StoryEventsData.EraseEvent(StoryEvent.Part3Intro);

            // The map is not waited for here, since it unrolls only at the end of the intro.
            LoadPart3Scene(waitForMap: false);
            EngineHost.RunSeconds(20f);
            Assert.Equal(View.P03FaceClose, Views.CurrentView);
            // Twenty seconds in, the camera still faces P03 but sits more than 5 units behind the
            // close-face position on z.
            Assert.True(Views.CameraParent.position.z < ViewManager.GetViewInfo(View.P03FaceClose).camPosition.z - 5f);
            Assert.False(Map.FullyUnrolled);
            // The intro may take up to 2400 frames to finish; the map is fully unrolled only after
            // it is marked done.
            Assert.True(EngineHost.RunUntil(() => StoryEventsData.EventCompleted(StoryEvent.Part3Intro), 60 * 40));

            Assert.True(Map.FullyUnrolled);
            // The starting cell is the clone of StartingArea_2_0, matching the new-save checkpoint
            // at (2, 0).
            Assert.Equal("StartingArea_2_0(Clone)", Areas.CurrentArea.name);
            Assert.Equal(ViewLockState.Unlocked, Views.Controller.LockState);
            AssertNoEngineErrors();
        }

        [Fact]
        public void LookingDownBeforeThePowerCutOnlyTugsAtTheCuff()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.FirstPersonNavigation);
            LoadPart3Scene();

            // Before the power cut, looking down only plays attempt_escape in the HandCuff view.
            Input.TapKey(KeyCode.DownArrow);
            EngineHost.RunSeconds(0.2f);
            Assert.Equal(View.HandCuff, Views.CurrentView);
            Assert.Equal("attempt_escape", Get<Animator>(HandcuffArmAnimationController.Instance, "anim").CurrentStateName);
            // After two seconds the view, game state and lock return to the map, and the arm
            // object is hidden again.
            EngineHost.RunSeconds(2f);

            Assert.Equal(View.MapDefault, Views.CurrentView);
            Assert.Equal(GameState.Map, Flow.CurrentGameState);
            Assert.False(Get<GameObject>(HandcuffArmAnimationController.Instance, "armObject").activeSelf);
            Assert.Equal(ViewLockState.Unlocked, Views.Controller.LockState);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ThePowerCutAtTheWaypointTurnsTheMapOffOnceThenTheCuffComesOffAndTheBatteryIsFetched()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.FirstPersonNavigation);
            // The area name matches the north waypoint cell (1, 1), and PowerOutAreaSequencer is
            // the sequencer that runs on entering it.
            RegisterArea("NorthNeutralPath_1_1", false, true, false, false, waypoint: true, setup: (area, holo) =>
                Set(holo, "specialSequencer", area.AddComponent<PowerOutAreaSequencer>()));
            HoldableInteractable battery = null;
            NavigationZone3D tableZone = null;
            NavigationZone3D inspectionZone = null;
            FirstPersonController player = null;
            // The setup callback builds the first-person room. The player starts in the table
            // zone. The grid puts the table zone at (0, 0) and the inspection zone at (1, 0). A
            // shelf in the inspection zone, usable when looking north, holds the battery. Sound
            // ids are emptied.
            LoadPart3Scene(() =>
            {
                GameObject playerObj = new GameObject("FirstPersonController");
                player = playerObj.AddComponent<FirstPersonController>();
                Set(playerObj.AddComponent<FirstPersonItemHolder>(), "heldItemParent", Child(playerObj, "HeldItem").transform);
                playerObj.AddComponent<FirstPersonAnimationController>();
                tableZone = Child(new GameObject("TableRoom"), "TableZone").AddComponent<NavigationZone3D>();
                tableZone.transform.parent.gameObject.AddComponent<NavigationRoom3D>().zones = new List<NavigationZone3D> { tableZone };
                inspectionZone = Child(new GameObject("InspectionRoom"), "InspectionZone").AddComponent<NavigationZone3D>();
                inspectionZone.transform.parent.gameObject.AddComponent<NavigationRoom3D>().zones = new List<NavigationZone3D> { inspectionZone };
                Set(player, "currentZone", tableZone);
                // The player stays disabled until the cuff comes off; the test checks it is
                // enabled afterwards.
                player.enabled = false;
                NavigationGrid grid = new GameObject("NavigationGrid").AddComponent<NavigationGrid>();
                grid.zones[0, 0] = tableZone;
                grid.zones[1, 0] = inspectionZone;
                Set(tableZone.transform.parent.GetComponent<NavigationRoom3D>(), "initialRoom", true);
                GameObject shelf = Child(inspectionZone.gameObject, "Shelf");
                shelf.AddComponent<BoxCollider>();
                ShelfInteractable shelfInteractable = shelf.AddComponent<ShelfInteractable>();
                Set(shelfInteractable, "interactableFromZones", new List<NavigationZone> { inspectionZone });
                Set(shelfInteractable, "interactableFromDirections", new List<LookDirection> { LookDirection.North });
                GameObject batteryObj = Child(shelf, "Battery");
                batteryObj.AddComponent<BoxCollider>();
                battery = batteryObj.AddComponent<HoldableInteractable>();
                Set(battery, "pickupSoundId", "");
                Set(battery, "placedSoundId", "");
                Set(tableZone.transform.parent.GetComponent<NavigationRoom3D>(), "enterSoundId", "");
                Set(inspectionZone.transform.parent.GetComponent<NavigationRoom3D>(), "enterSoundId", "");
            });

            // The west move must complete HoloMapOutOfPower within 1200 frames.
            Click(DirectionNode(LookDirection.West));
            Assert.True(EngineHost.RunUntil(() => StoryEventsData.EventCompleted(StoryEvent.HoloMapOutOfPower), 1200));
            // The check uses == null rather than Assert.Null because Unity's overloaded equality
            // also treats destroyed objects as null.
            Assert.True(Areas.CurrentArea == null);
            Assert.False(Marker.gameObject.activeSelf);

            // After the power cut, looking down releases the cuff and switches the game to
            // FirstPerson3D instead of returning to the map.
            Input.TapKey(KeyCode.DownArrow);
            Assert.True(EngineHost.RunUntil(() => Flow.CurrentGameState == GameState.FirstPerson3D, 600));
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.HandCuffReleased));
            Assert.Contains("escape", Get<Animator>(HandcuffArmAnimationController.Instance, "anim").PlayedStates);
            Assert.True(player.enabled);
            // Look and move stay locked briefly after release; movement unlocks within 0.7 s.
            EngineHost.RunSeconds(0.2f);
            Assert.True(player.LookLocked && player.MoveLocked);
            EngineHost.RunSeconds(0.5f);
            Assert.False(player.MoveLocked);

            // D moves one grid cell to the inspection zone, and A moves back to the table zone.
            // Each move locks movement again for up to half a second.
            Input.TapKey(KeyCode.D);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(inspectionZone, player.CurrentZone);
            // Clicking the battery puts it in the player's item holder.
            Click(battery);
            Assert.Equal(battery, player.ItemHolder.Holdable);
            Input.TapKey(KeyCode.A);
            EngineHost.RunSeconds(0.2f);
            Assert.Equal(tableZone, player.CurrentZone);
            Assert.True(player.MoveLocked);
            EngineHost.RunSeconds(0.5f);
            Assert.False(player.MoveLocked);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AfterTheTelegrapherTheSecurityCamerasArePlayedOnceAndTheMapGoesDark()
        {
            // The sequencer reacts only once the Telegrapher is marked defeated.
            StoryEventsData.SetEventCompleted(StoryEvent.TelegrapherDefeated, false, false);
            RegisterArea("StartingArea_2_1", true, false, false, false, setup: (area, holo) =>
                Set(holo, "specialSequencer", area.AddComponent<UnlockDredgingRoomAreaSequencer>()));
            LoadPart3Scene();

            Click(DirectionNode(LookDirection.South));
            // Two seconds after moving south, the dredging room is unlocked, the game flow is
            // disabled and P03 shows the first security-camera face.
            EngineHost.RunSeconds(2f);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.DredgingRoomUnlocked));
            Assert.False(Flow.enabled);
            Assert.Equal(P03AnimationController.Face.SecurityCamera1, P03.CurrentFace);
            // By 8.5 s the footage has played. The face is back to default, flow and view lock are
            // restored, and no map area is current.
            EngineHost.RunSeconds(6.5f);

            Assert.Equal(P03AnimationController.Face.Default, P03.CurrentFace);
            Assert.True(Flow.enabled);
            Assert.Equal(ViewLockState.Unlocked, Views.Controller.LockState);
            Assert.True(Areas.CurrentArea == null);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AfterAnEasternBossTheCameraRunsOutOfMemoryAndTheFootageMenuHoldsTheGame()
        {
            // The sequencer reacts only once the Photographer is marked defeated.
            StoryEventsData.SetEventCompleted(StoryEvent.PhotographerDefeated, false, false);
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) =>
                Set(holo, "specialSequencer", area.AddComponent<VideoCamClipsAreaSequencer>()));
            LoadPart3Scene();
            VideoCameraRig rig = VideoCameraRig.Instance;

            // Four seconds after load, the rig has played memory_warning and the game flow is
            // held.
            EngineHost.RunSeconds(4f);
            Assert.Contains("memory_warning", Get<Animator>(rig, "mainAnim").PlayedStates);
            Assert.False(Flow.enabled);
            // The footage menu opens within 1200 frames and keeps the view locked while open.
            Assert.True(EngineHost.RunUntil(() => rig.ViewingFootage, 60 * 20));
            Assert.Equal(ViewLockState.Locked, Views.Controller.LockState);

            // Confirming exit on the menu hands control back two frames later and completes
            // FMVClips3.
            Get<VideoFootageMenu>(rig, "footageMenu").OnExitConfirmed();
            EngineHost.RunFrames(2);

            Assert.True(Flow.enabled);
            Assert.Equal(ViewLockState.Unlocked, Views.Controller.LockState);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.FMVClips3));
            AssertNoEngineErrors();
        }
    }
}
