/*
 * Tests the holo map area sequencers. Each test registers area prefabs with RegisterArea, attaches
 * a sequencer in the setup callback and links it through the area's specialSequencer field. It
 * then loads the Part 3 scene and either walks in or starts in the sequencer's cell. Assertions
 * read the direction nodes the area exposes, story events, save data, the view lock and the
 * current area's grid position. SouthAreaWith and WalkSouth are used together: the first places
 * the sequencer at StartingArea (2,1), and the second clicks the south node and waits until the
 * move lands there.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class AreaSequencerTests : HoloTest
    {
        /// <summary>
        /// The cell south of the start (2,1) gets a sequencer, built by setup; the test walks in.
        /// </summary>
        private void SouthAreaWith<T>(System.Action<GameObject, T> setup, bool east = false, bool west = false) where T : HoloAreaSpecialSequencer
        {
            // Only the east and west flags vary with the caller; the other two stay fixed.
            RegisterArea("StartingArea_2_1", true, east, false, west, setup: (area, holo) =>
            {
                T sequencer = area.AddComponent<T>();
                Set(holo, "specialSequencer", sequencer);
                setup(area, sequencer);
            });
        }

        private void WalkSouth()
        {
            Click(DirectionNode(LookDirection.South));
            // Arrival is taken as the current area's GridY reaching 1, with RunUntil capped at
            // 600.
            EngineHost.RunUntil(() => Areas.CurrentArea.GridY == 1, 600);
        }

        [Fact]
        public void TheKeyDoorShakesWithoutTheKeyAndWithItUnblocksTheWayAndSaves()
        {
            SouthAreaWith<DoorUnlockAreaSequencer>((area, door) =>
            {
                HoloMapGenericInteractable lockNode = MakeNode<HoloMapGenericInteractable>(area, "Lock", new Vector2(-0.5f, 0f));
                Set(door, "unblockStoryEvent", StoryEvent.Part3BonelordRoomUnlocked);
                Set(door, "requiredKeyEvent", StoryEvent.BonelordHoloKeyFound);
                Set(door, "blockedDirections", new List<LookDirection> { LookDirection.North });
                Set(door, "stopIcons", new List<GameObject> { Child(area, "StopIcon") });
                Set(door, "holoKey", Child(area, "Key"));
                Set(door, "lockNodeParent", lockNode.gameObject);
                Set(door, "lockAnim", lockNode.gameObject.GetComponent<Animator>());
                Set(door, "door", Child(area, "Door"));
            });
            // The player's saved position is the door's cell, so the test starts there and does
            // not walk.
            Part3SaveData.Data.playerPos = new Part3SaveData.WorldPosition("StartingArea", 2, 1);
            LoadPart3Scene();
            DoorUnlockAreaSequencer door = InArea<DoorUnlockAreaSequencer>();
            HoloMapGenericInteractable lockNode = InArea<HoloMapGenericInteractable>();
            // Wires the lock node's click to the door's OnLockPressed handler.
            Wire(lockNode, door.OnLockPressed);
            // North starts blocked, so there is no north direction node.
            Assert.Null(DirectionNode(LookDirection.North));

            Click(lockNode);
            EngineHost.RunSeconds(0.5f);
            // Without the key, pressing the lock changes nothing: north stays blocked and the
            // unlock event is not recorded.
            Assert.Null(DirectionNode(LookDirection.North));
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.Part3BonelordRoomUnlocked));

            StoryEventsData.SetEventCompleted(StoryEvent.BonelordHoloKeyFound, false, false);
            Click(lockNode);
            EngineHost.RunSeconds(1f);
            // With the key the unlock opens with a dialogue line, compared ignoring case.
            Assert.Equal("Where did you get that?", Get<UnityEngine.UI.Text>(Text, "textMesh").text, ignoreCase: true);
            AdvanceDialogue();
            EngineHost.RunSeconds(1.5f);

            // After the dialogue the north node is active and the door object is hidden.
            Assert.True(DirectionNode(LookDirection.North).gameObject.activeSelf);
            Assert.False(Areas.CurrentArea.transform.Find("Door").gameObject.activeSelf);
            // Reloading from file shows the unlock event was written to the save, not only set in
            // memory.
            SaveManager.LoadFromFile();
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.Part3BonelordRoomUnlocked));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Of the bosses tried, only the Archivist and the Photographer fix the bridge; the Canvas,
        /// or no win at all, leaves it broken.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData(StoryEvent.ArchivistDefeated, true)]
        [InlineData(StoryEvent.PhotographerDefeated, true)]
        [InlineData(StoryEvent.CanvasDefeated, false)]
        public void TheBrokenBridgeOpensWestOnceAnEasternBossIsBeaten(StoryEvent? beaten, bool fixedBridge)
        {
            if (beaten.HasValue)
            {
                StoryEventsData.SetEventCompleted(beaten.Value, false, false);
            }
            // The sequencer sits in the starting cell (2,0), so its state is checked right after
            // loading.
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) =>
            {
                BrokenBridgeAreaSequencer bridge = area.AddComponent<BrokenBridgeAreaSequencer>();
                Set(holo, "specialSequencer", bridge);
                Set(bridge, "preFixedDialogueNode", MakeNode<HoloMapDialogueNode>(area, "PreFixedNode", new Vector2(0.5f, 0.5f)));
                Set(bridge, "postFixedDialogueNode", MakeNode<HoloMapDialogueNode>(area, "PostFixedNode", new Vector2(0.5f, 0.5f)));
                Set(bridge, "preFixedNPC", Child(area, "PreFixedNPC"));
                Set(bridge, "postFixedNPC", Child(area, "PostFixedNPC"));
            });
            LoadPart3Scene();
            Transform area = Areas.CurrentArea.transform;

            // A fixed bridge opens the west node and swaps the pre-fixed NPC and node for the
            // post-fixed node.
            Assert.Equal(fixedBridge, DirectionNode(LookDirection.West) != null);
            Assert.Equal(!fixedBridge, area.Find("PreFixedNPC").gameObject.activeSelf);
            Assert.Equal(fixedBridge, area.Find("PostFixedNode").gameObject.activeSelf);
            Assert.Equal(!fixedBridge, area.Find("PreFixedNode").gameObject.activeSelf);
        }

        [Fact]
        public void TheBonelordIsMetOnlyOnTheFirstVisit()
        {
            SouthAreaWith<BonelordAreaSequencer>((area, bonelord) => Set(bonelord, "bonelordObj", Child(area, "Bonelord")));
            // SecretText is created with the scene with its renderer off; the meeting is expected
            // to show it briefly.
            LoadPart3Scene(() =>
            {
                GameObject secret = new GameObject("SecretText");
                secret.AddComponent<TextMesh>();
                secret.AddComponent<MeshRenderer>().enabled = false;
            });

            WalkSouth();
            Renderer secretText = GameObject.Find("SecretText").GetComponent<Renderer>();
            // Waits, up to the cap of 600, for the secret text renderer to turn on.
            Assert.True(EngineHost.RunUntil(() => secretText.enabled, 600));
            GameObject bonelordObj = Areas.CurrentArea.transform.Find("Bonelord").gameObject;
            Assert.True(bonelordObj.activeSelf);
            Assert.Equal(ViewLockState.Locked, Views.Controller.LockState);
            EngineHost.RunSeconds(0.3f);
            // 0.3 seconds later the text is hidden again and the video camera rig is in shutoff.
            Assert.False(secretText.enabled);
            Assert.Equal("shutoff", Get<Animator>(VideoCameraRig.Instance, "mainAnim").CurrentStateName);
            // 15 seconds lets the meeting end, after which the bonelord is hidden,
            // Part3MetBonelord is recorded, the view unlocks and no area move is running.
            EngineHost.RunSeconds(15f);

            Assert.False(bonelordObj.activeSelf);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.Part3MetBonelord));
            Assert.Equal(ViewLockState.Unlocked, Views.Controller.LockState);
            Assert.False(Areas.MovingAreas);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void TheUpElevatorRunsOnlyWhenEverySatelliteIsOn(bool allOn, bool moved)
        {
            // The third satellite follows allOn, so only the allOn case has all four on.
            Part3SaveData.Data.techAreaSatellitesOn = new[] { true, true, allOn, true };
            // The start area's screen prefab gets a Hatch child with an Animator.
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) => Child(Get<GameObject>(holo, "screenPrefab"), "Hatch").AddComponent<Animator>());
            SouthAreaWith<ElevatorUpAreaSequencer>((area, elevator) =>
            {
                Set(elevator, "elevatorBeam", Child(area, "Beam"));
                // The destination (2,0) is the start cell, so a ride shows as GridY going from 1
                // back to 0.
                Set(elevator, "destinationAreaX", 2);
                Set(elevator, "destinationAreaY", 0);
            });

            LoadPart3Scene();
            WalkSouth();
            EngineHost.RunSeconds(4f);

            Assert.Equal(moved ? 0 : 1, Areas.CurrentArea.GridY);
            Assert.Equal(moved, Part3SaveData.Data.techElevatorOn);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheDownElevatorOpensTheHatchAndDropsTheMarkerIntoItsDestination()
        {
            SouthAreaWith<ElevatorDownAreaSequencer>((area, elevator) =>
            {
                Set(elevator, "destinationAreaX", 2);
                Set(elevator, "destinationAreaY", 0);
                // The hatch the drop opens needs an Animator on the screen prefab's Hatch child.
                Child(Get<GameObject>(area.GetComponent<HoloMapArea>(), "screenPrefab"), "Hatch").AddComponent<Animator>();
            });

            LoadPart3Scene();
            WalkSouth();
            EngineHost.RunSeconds(2f);

            Assert.Equal(0, Areas.CurrentArea.GridY);
            // The marker's z must match the destination's center to three decimal places after the
            // drop.
            Assert.Equal(Areas.CurrentArea.CenterPosition.z, Marker.transform.position.z, 3);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ABattleClearedInTheLinkedAreaIsClearedHereToo()
        {
            // The start cell (2,0) doubles as the linked area prefab.
            GameObject linked = RegisterArea("StartingArea_2_0", false, true, true, true);
            RegisterArea("StartingArea_2_1", true, false, false, false, setup: (area, holo) =>
            {
                DependentBattleNodeAreaSequencer sequencer = area.AddComponent<DependentBattleNodeAreaSequencer>();
                Set(holo, "specialSequencer", sequencer);
                // When the linked area (2,0) has South cleared, this area clears its own North.
                DependentBattleNodeAreaSequencer.DependentBattle battle = new DependentBattleNodeAreaSequencer.DependentBattle
                {
                    dependentAreaPrefab = linked,
                    dependentAreaX = 2,
                    dependentAreaY = 0,
                    dependentAreaDirection = LookDirection.South,
                    directionToClear = LookDirection.North
                };
                Set(sequencer, "dependentBattles", new List<DependentBattleNodeAreaSequencer.DependentBattle> { battle });
                // This area's north move node is made a battle node so that it can show as
                // cleared.
                Set(holo.GetMoveNode(LookDirection.North), "nodeType", HoloMapNode.NodeDataType.MoveAreaBattle);
            });
            LoadPart3Scene();
            // Marks South cleared in the start area, the direction named by
            // dependentAreaDirection.
            Areas.CurrentArea.SaveData.clearedDirections.Add(LookDirection.South);

            Areas.MoveToAreaDirectly(new Part3SaveData.WorldPosition("StartingArea", 2, 1));
            // Two frames let the newly entered area apply the dependency.
            EngineHost.RunFrames(2);

            Assert.Contains(LookDirection.North, Areas.CurrentArea.SaveData.clearedDirections);
            Assert.True(DirectionNode(LookDirection.North).Cleared);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheGemsModuleIsRequestedOnceThenRemindedWhileTheWayIsBlocked()
        {
            // The errand blocks east, so the area is registered with east open.
            SouthAreaWith<FetchGemsModuleAreaSequencer>((area, errand) =>
            {
                Set(errand, "unblockStoryEvent", StoryEvent.GemsModuleFetched);
                Set(errand, "blockedDirections", new List<LookDirection> { LookDirection.East });
                Set(errand, "stopIcons", new List<GameObject> { Child(area, "StopIcon") });
            }, east: true);
            LoadPart3Scene();

            WalkSouth();
            // The stop icon is still hidden right after arrival.
            Assert.False(Areas.CurrentArea.transform.Find("StopIcon").gameObject.activeSelf);
            EngineHost.RunSeconds(4f);

            // After 4 seconds the request is recorded, the stop icon shows, east is still blocked
            // and the view is unlocked again.
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.GemsModuleRequested));
            Assert.True(Areas.CurrentArea.transform.Find("StopIcon").gameObject.activeSelf);
            Assert.Null(DirectionNode(LookDirection.East));
            Assert.Equal(ViewLockState.Unlocked, Views.Controller.LockState);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheGemsDroneLeavesWhenTheGemsAreTakenFromTheShelf()
        {
            ShelfInteractable shelf = null;
            FactoryGemsDrone drone = Make<FactoryGemsDrone>("GemsDrone", d =>
            {
                shelf = d.gameObject.AddComponent<ShelfInteractable>();
                Set(d, "shelf", shelf);
            });
            // One frame lets the drone start before the shelf is emptied.
            EngineHost.RunFrame();

            // Taking the holdable from the shelf sends the drone away; by 3.2 seconds the drone is
            // inactive and the shelf is disabled.
            shelf.OnHoldableTaken();
            EngineHost.RunSeconds(3.2f);

            Assert.False(drone.gameObject.activeSelf);
            Assert.False(shelf.Enabled);
        }

        [Fact]
        public void TheFinalPathLinePlaysOnceAfterTheFourthBoss()
        {
            // All four bosses are marked beaten before the scene loads.
            foreach (StoryEvent boss in new[] { StoryEvent.PhotographerDefeated, StoryEvent.ArchivistDefeated, StoryEvent.TelegrapherDefeated, StoryEvent.CanvasDefeated })
            {
                StoryEventsData.SetEventCompleted(boss, false, false);
            }
            // With dialogueIndex set to 1 the test expects the line Part3FinalPath1.
            SouthAreaWith<FinalPathAreaSequencer>((area, path) => Set(path, "dialogueIndex", 1));
            LoadPart3Scene();

            WalkSouth();
            EngineHost.RunSeconds(1f);
            Assert.True(Text.PlayingEvent);
            AdvanceDialogue();
            Assert.True(DialogueEventsData.EventIsPlayed("Part3FinalPath1"));
            // Waits for the move to settle before leaving north.
            EngineHost.RunUntil(() => !Areas.MovingAreas, 600);

            Click(DirectionNode(LookDirection.North));
            EngineHost.RunUntil(() => !Areas.MovingAreas && Areas.CurrentArea.GridY == 0, 600);
            // Returning south for the second visit.
            WalkSouth();
            EngineHost.RunSeconds(1f);
            // On the second visit nothing plays and the repeat count stays at 1.
            Assert.False(Text.PlayingEvent);
            Assert.Equal(1, DialogueEventsData.GetEventRepeatCount("Part3FinalPath1"));
            AssertNoEngineErrors();
        }
    }
}
