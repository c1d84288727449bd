/*
 * Exercises travel between places: the world map's node grid with its walker, zone entrances and
 * the broken bridge, scene doors, and room, stair and hole volumes inside a temple. LoadMap builds
 * a 3x3 NavigationGrid and keeps the walker and zones in fields for the asserts. Its setup hook
 * lets a test change zones before the walker exists. Tests load a scene, run a frame so components
 * start, send a key tap or call an entry method, then run the engine for set seconds or until a
 * condition. They then check positions, facing, save data and the active scene.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The world map, zone and scene doors, and room changes inside a temple.
    /// </summary>
    public class TravelTests : EngineTest
    {
        private OverworldPlayerController walker;

        /// <summary>
        /// Indexed [x, y], with y growing southward.
        /// </summary>
        private NavigationZone2D[,] zones;

        /// <summary>
        /// A world map: a 3x3 grid with zones 3 units apart (row 0 is the north row), the walker
        /// starting on A at (0, 0).
        /// </summary>
        private PixelWorldScene LoadMap(System.Action<NavigationZone2D[,]> setup = null)
        {
            return PixelWorldScene.Load("GBC_WorldMap", s =>
            {
                NavigationGrid grid = new GameObject("Grid").AddComponent<NavigationGrid>();
                zones = new NavigationZone2D[3, 3];
                string[] names = { "A", "B", "C", "D", "E", "F", "G", "H", "I" };
                for (int x = 0; x < 3; x++)
                {
                    for (int y = 0; y < 3; y++)
                    {
                        // Names run row by row: [2, 0] is C and [0, 1] is D. The centre [1, 1] is
                        // the elevator zone E.
                        zones[x, y] = y == 1 && x == 1 ? new GameObject("E").AddComponent<ElevatorNavigationZone>() : new GameObject(names[y * 3 + x]).AddComponent<NavigationZone2D>();
                        // Each step in x moves 3 right and each step in y moves 3 down, so C sits
                        // at (6, 0) and E at (3, -3).
                        zones[x, y].transform.position = new Vector3(3f * x, -3f * y);
                        grid.InsertZone(zones[x, y], x, y);
                        Wire(zones[x, y]);
                    }
                }
                // The elevator test expects the walker to settle 1 unit above E, at y -2.
                Set(zones[1, 1], "elevationDist", 1f);
                // Runs after the zones exist but before the walker is made, so tests can block
                // directions or add entrances first.
                setup?.Invoke(zones);
                GameObject walkerObj = new GameObject("Walker");
                walker = walkerObj.AddComponent<OverworldPlayerController>();
                Set(walker, "anim", PixelWorldScene.MakeCharacter(walkerObj));
                // A is the starting zone; the blocked-way test saves the lowercase node "c" and
                // expects the walker to start on C at (6, 0).
                Set(walker, "startingZone", zones[0, 0]);
            }, false);
        }

        [Fact]
        public void WalkerHopsToTheNextNodeAtOneAndAHalfUnitsASecondAndSavesIt()
        {
            LoadMap();
            EngineHost.RunFrame();

            Input.TapKey(KeyCode.D);
            EngineHost.RunFrames(2);
            // The new node is saved two frames after the key tap, while the walker is still on its
            // way.
            Assert.Equal("B", SaveData.Data.overworldNode);
            EngineHost.RunSeconds(1f);
            // After 1 s the walker has covered about 1.5 units, so the 3-unit hop takes 2 s and is
            // done by 2.1 s.
            Assert.InRange(walker.transform.position.x, 1.4f, 1.6f);
            EngineHost.RunSeconds(1.1f);

            Assert.Equal(new Vector3(3f, 0f), walker.transform.position);
            Assert.Equal(zones[1, 0], walker.CurrentZone);
            AssertNoEngineErrors();
        }

        [Fact]
        public void BlockedWayOnlyFiresItsEventAndTheSavedNodeIsWhereTheMapStarts()
        {
            SaveData.Data.overworldNode = "c";
            int fired = 0;
            LoadMap(z =>
            {
                // South is blocked on C, and a south navigation event counts its firings.
                Set(z[2, 0], "blockedDirections", new List<LookDirection> { LookDirection.South });
                Get<List<NavigationZone2D.NavigationEvent>>(z[2, 0], "navigationEvents").Add(new NavigationZone2D.NavigationEvent { direction = LookDirection.South, action = () => fired++ });
            });
            EngineHost.RunFrame();
            Assert.Equal(new Vector3(6f, 0f), walker.transform.position);

            Input.TapKey(KeyCode.S);
            EngineHost.RunSeconds(0.5f);

            // The event fires once, and the walker stays on C but turns to face south.
            Assert.Equal(1, fired);
            Assert.Equal(zones[2, 0], walker.CurrentZone);
            Assert.Equal(LookDirection.South, walker.Anim.Facing);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ElevatorLiftsTheWalkerPastItsHeightThenSettles()
        {
            SaveData.Data.overworldNode = "B";
            LoadMap();
            EngineHost.RunFrame();

            Input.TapKey(KeyCode.S);
            // Starts on B and steps south onto the elevator, waiting until the walker stands
            // exactly on E.
            EngineHost.RunUntil(() => walker.transform.position == zones[1, 1].transform.position, 300);
            EngineHost.RunSeconds(0.34f);
            // 0.34 s later it sits between 1.15 and 1.2 above E, past the 1-unit height, then
            // settles at -2 by 0.3 s later.
            Assert.InRange(walker.transform.position.y, -3f + 1.15f, -3f + 1.2f);
            EngineHost.RunSeconds(0.3f);

            Assert.Equal(-2f, walker.transform.position.y, 3);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ZoneEntranceFadesThenLoadsTheZoneWithTheIndoorPositionReset()
        {
            ZoneEntrance entrance = null;
            // A non-zero indoor position that entering a zone must reset.
            SaveData.Data.overworldIndoorPosition = new Vector2(5f, 5f);
            // Registered so the zone scene can be loaded.
            PixelWorldScene.Register("GBC_Zone");
            PixelWorldScene scene = LoadMap(z =>
            {
                entrance = new GameObject("Entrance").AddComponent<ZoneEntrance>();
                Set(entrance, "zoneSceneId", "GBC_Zone");
            });
            EngineHost.RunFrame();

            entrance.EnterZone();
            Assert.False(walker.enabled);
            Assert.Equal("fade_out", scene.Fade.CurrentStateName);
            // At 0.65 s the fade is still on the world map; by 0.75 s the zone scene is active.
            EngineHost.RunSeconds(0.65f);
            Assert.Equal("GBC_WorldMap", SceneManager.GetActiveScene().name);
            EngineHost.RunSeconds(0.1f);

            Assert.Equal("GBC_Zone", SceneManager.GetActiveScene().name);
            Assert.Equal(Vector2.zero, SaveData.Data.overworldIndoorPosition);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false, "GBC_Bridge")]
        [InlineData(true, "GBC_WorldMap")]
        public void BrokenBridgeIsEnteredOnlyWhileBroken(bool leshyBeaten, string sceneAfter)
        {
            // With Leshy beaten the bridge is fixed, so entering does nothing: the node stays A
            // and the map stays loaded. Otherwise the node becomes Bridge and the bridge scene
            // loads.
            if (leshyBeaten)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.GBCLeshyDefeated);
            }
            BrokenBridgeEntrance bridge = null;
            PixelWorldScene.Register("GBC_Bridge");
            LoadMap(z =>
            {
                bridge = Wire(new GameObject("Bridge").AddComponent<BrokenBridgeEntrance>());
                Set(bridge, "zoneSceneId", "GBC_Bridge");
            });
            EngineHost.RunFrame();
            Sprite shown = Get<SpriteRenderer>(bridge, "bridgeRenderer").sprite;
            Assert.Equal(Get<Sprite>(bridge, leshyBeaten ? "bridgeFixed" : "bridgeBroken"), shown);

            bridge.TryEnterZone();
            EngineHost.RunSeconds(0.2f);
            Assert.Equal(leshyBeaten ? "A" : "Bridge", SaveData.Data.overworldNode);
            EngineHost.RunSeconds(0.6f);

            Assert.Equal(sceneAfter, SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SceneDoorSavesTheMarkerFacingNorthAndTheScene()
        {
            SceneTransitionVolume door = null;
            PixelWorldScene.Register("GBC_Room2");
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Room1", s =>
            {
                door = PixelWorldScene.MakeVolume<SceneTransitionVolume>("Door", false);
                Set(door, "sceneId", "GBC_Room2");
                // The marker at (2, -1) is what the save and the next scene's player position must
                // match.
                Get<Transform>(door, "enterPositionMarker").position = new Vector3(2f, -1f);
            });
            EngineHost.RunFrame();

            scene.Enter(door);
            // Control is taken as soon as the door is entered.
            Assert.False(scene.Player.enabled);
            EngineHost.RunSeconds(0.75f);

            Assert.Equal("GBC_Room2", SceneManager.GetActiveScene().name);
            Assert.Equal(new Vector2(2f, -1f), SaveData.Data.overworldIndoorPosition);
            Assert.Equal(LookDirection.North, SaveData.Data.overworldIndoorLookDirection);
            Assert.Equal("GBC_Room2", SaveData.Data.overworldScene);
            // One frame after the load, the new scene's player stands on the saved marker.
            EngineHost.RunFrame();
            Assert.Equal(new Vector2(2f, -1f), (Vector2)PlayerMovementController.Instance.transform.position);
            AssertNoEngineErrors();
        }

        [Fact]
        public void RoomVolumeMovesCameraAndPlayerCrossfadesAndTheRoomIsSavedForTheTemple()
        {
            RoomTransitionVolume volume = null;
            Transform room = null;
            int completed = 0;
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Temple", s =>
            {
                // With Undead position save data, the entered room's name is stored in the undead
                // temple save.
                s.CameraController.positionSaveData = CameraController.PositionSaveData.Undead;
                room = new GameObject("Crypt").transform;
                room.position = new Vector3(10f, 0f);
                volume = PixelWorldScene.MakeVolume<RoomTransitionVolume>("ToCrypt", false);
                Set(volume, "destinationRoom", room);
                Get<Transform>(volume, "exitMarker").position = new Vector3(10f, -1f);
                Set(volume, "changeAudioLoop", true);
                Set(volume, "audioId", "gbc_crypt");
                Set(volume, "transitionDuration", 0.5f);
            });
            // Added after loading but before the first frame, so the listener catches the single
            // completion.
            Get<EventTrigger.TriggerEvent>(volume, "transitionCompleteEvent").AddListener(x => completed++);
            EngineHost.RunFrame();

            scene.Enter(volume);
            // The 0.5 s transition is over by 0.75 s. By then the camera is on the room at (10,
            // 0), the player on the exit marker at (10, -1), and the loop has changed to
            // gbc_crypt.
            EngineHost.RunSeconds(0.75f);

            Assert.Equal(1, completed);
            Assert.Equal(new Vector2(10f, 0f), (Vector2)scene.CameraController.transform.position);
            Assert.Equal(new Vector2(10f, -1f), (Vector2)scene.Player.transform.position);
            Assert.Equal("Crypt", SaveData.Data.undeadTemple.roomId);
            Assert.Equal("gbc_crypt", AudioController.Instance.BaseLoopSource.clip.name);
            Assert.True(scene.Player.enabled);

            // Reloading the temple puts the camera back on the saved room.
            SceneManager.LoadScene("GBC_Temple");
            EngineHost.RunFrame();
            Assert.Equal(new Vector2(10f, 0f), (Vector2)CameraController.Instance.transform.position);
            AssertNoEngineErrors();
        }

        [Fact]
        public void StairsWalkThePlayerAlongTheirMarkersAndHolesDropAndSpin()
        {
            StaircaseVolume stairs = null;
            HoleVolume hole = null;
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Temple", s =>
            {
                s.CameraController.positionSaveData = CameraController.PositionSaveData.Undead;
                Transform room = new GameObject("Below").transform;
                stairs = PixelWorldScene.MakeVolume<StaircaseVolume>("Stairs", false);
                Set(stairs, "destinationRoom", room);
                // The tween runs from x 1 to x 3, so the player faces east while climbing.
                Get<Transform>(stairs, "tweenStartMarker").position = new Vector3(1f, 0f);
                Get<Transform>(stairs, "tweenEndMarker").position = new Vector3(3f, 0f);
                Set(stairs, "exitDirection", LookDirection.West);
                hole = PixelWorldScene.MakeVolume<HoleVolume>("Hole", false);
                Set(hole, "destinationRoom", room);
                Set(hole, "exitFacing", LookDirection.South);
            });
            EngineHost.RunFrame();

            scene.Enter(stairs);
            EngineHost.RunSeconds(0.3f);
            Assert.Equal(LookDirection.East, scene.Player.Facing);
            Assert.InRange(scene.Player.transform.position.x, 1.1f, 3f);
            // The collider is off during the stair walk and back on once the player reaches the
            // end facing the exit direction, west.
            Assert.False(scene.Player.GetComponent<Collider2D>().enabled);
            EngineHost.RunSeconds(1f);
            AssertNoEngineErrors();
            Assert.Equal(LookDirection.West, scene.Player.Facing);
            Assert.True(scene.Player.GetComponent<Collider2D>().enabled);

            scene.Enter(hole);
            HashSet<LookDirection> spin = new HashSet<LookDirection>();
            // Over 210 frames the hole spins the player through all four facings, ending on its
            // exit facing, south, with collider and control restored.
            for (int i = 0; i < 210; i++)
            {
                EngineHost.RunFrame();
                spin.Add(scene.Player.Facing);
            }
            Assert.Equal(4, spin.Count);
            Assert.Equal(LookDirection.South, scene.Player.Facing);
            Assert.True(scene.Player.GetComponent<Collider2D>().enabled);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }
    }
}
