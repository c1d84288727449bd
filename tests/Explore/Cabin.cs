using System;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Run;
using UnityEngine;

namespace Tests.Explore
{
    /// <summary>
    /// The Part 1 cabin as its scene holds it: the table scene (Tests.Run.TableScene: map, flow,
    /// battle table, host, candles) plus the player's first-person rig and a navigation grid: the
    /// Seat [0,2] at the table, whose first event (facing north) returns to the board, the Hall
    /// [1,2] east of it and the Corner [1,1] north of the hall. EnterFirstPerson() leaves the map
    /// with a look-down press, as the player does.
    /// </summary>
    public class Cabin
    {
        public TableScene Scene;
        public FirstPersonController Player;
        public NavigationGrid Grid;
        public NavigationZone3D Seat, Hall, Corner;
        public CabinManager Room;

        public static Cabin Build(Action<Cabin> extra = null)
        {
            GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.PostTutorial);
            SaveManager.SaveFile.NewPart1Run();
            RunState.Run.runIntroCompleted = true;
            Cabin c = new Cabin();
            c.Scene = TableScene.Build(s =>
            {
                c.Scene = s;
                c.BuildPlayer();
                extra?.Invoke(c);
            });
            return c;
        }

        /// <summary>
        /// Waits for the map, presses the look-down key and runs until the player stands in first
        /// person at the seat.
        /// </summary>
        public Cabin EnterFirstPerson()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.FirstPersonNavigation);
            EngineHost.RunUntil(() => Scene.Map.FullyUnrolled && !Scene.Flow.Transitioning, 1200);
            Input.TapKey(KeyCode.DownArrow);
            EngineHost.RunUntil(() => Scene.Flow.CurrentGameState == GameState.FirstPerson3D && !Scene.Flow.Transitioning, 1200);
            EngineHost.RunSeconds(0.3f);
            return this;
        }

        /// <summary>
        /// The line the text box shows.
        /// </summary>
        public static string Line
        {
            get { return ((UnityEngine.UI.Text)typeof(TextDisplayer).GetField("textMesh", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(TextDisplayer.Instance)).text; }
        }

        public static void Click(Component target)
        {
            Physics.PointerHit = target.GetComponent<Collider>();
            EngineHost.RunFrame();
            Input.TapKey(KeyCode.Mouse0);
            EngineHost.RunFrames(3);
        }

        public static CursorType Hover(Component target)
        {
            Physics.PointerHit = target.GetComponent<Collider>();
            EngineHost.RunFrame();
            return InteractionCursor.Instance.MainCursorType;
        }

        public static void Press(KeyCode key, float seconds = 0.3f)
        {
            Input.TapKey(key);
            EngineHost.RunSeconds(seconds);
        }

        /// <summary>
        /// A clickable object of type T in a zone; a cabin interactable is usable from that zone
        /// facing the direction given.
        /// </summary>
        public static T Add<T>(string name, NavigationZone3D zone, LookDirection facing = LookDirection.North, Transform parent = null) where T : Component
        {
            GameObject obj = Obj(name, parent != null ? parent : zone.transform);
            obj.AddComponent<BoxCollider>();
            T component = obj.AddComponent<T>();
            if (component is CabinInteractable)
            {
                TableScene.Set(component, "interactableFromZones", new List<NavigationZone> { zone });
                TableScene.Set(component, "interactableFromDirections", new List<LookDirection> { facing });
            }
            return component;
        }

        /// <summary>
        /// A shelf usable from the zone facing the direction given, holding an item of type T.
        /// </summary>
        public static T ShelfItem<T>(string name, NavigationZone3D zone, LookDirection facing) where T : HoldableInteractable
        {
            ShelfInteractable shelf = Add<ShelfInteractable>(name + "Shelf", zone, facing);
            GameObject item = Obj(name, shelf.transform);
            item.AddComponent<BoxCollider>();
            return item.AddComponent<T>();
        }

        /// <summary>
        /// From the seat facing north, the up key returns to the table.
        /// </summary>
        public void ReturnToTable()
        {
            Player.LookAtDirection(LookDirection.North, true);
            Input.TapKey(KeyCode.UpArrow);
            TableScene.RunClickingThrough(() => Scene.Flow.CurrentGameState == GameState.Map && !Scene.Flow.Transitioning);
        }

        public static GameObject Obj(string name, Transform parent = null)
        {
            return TableScene.Obj(name, parent);
        }

        public static T Child<T>(string name, Component parent) where T : Component
        {
            return TableScene.Child<T>(name, parent.transform);
        }

        private void BuildPlayer()
        {
            GameObject player = Obj("FirstPersonController");
            Player = player.AddComponent<FirstPersonController>();
            Player.enabled = false;
            TableScene.Set(player.AddComponent<FirstPersonItemHolder>(), "heldItemParent", Obj("HeldItem", player.transform).transform);
            TableScene.Set(player.AddComponent<FirstPersonAnimationController>(), "pixelCamera", TableScene.Child<Camera>("PixelCamera", player.transform));
            Grid = Obj("NavigationGrid").AddComponent<NavigationGrid>();
            Seat = Zone("Seat", 0, 2);
            Hall = Zone("Hall", 1, 2);
            Corner = Zone("Corner", 1, 1);
            TableScene.Set(Player, "currentZone", Seat);

            Room = UnityEngine.Object.FindObjectOfType<CabinManager>();
            TableScene.Set(Room, "hangingLightFlame", Child<Animator>("Flame", Room));
            TableScene.Set(Room, "puzzleWardrobe", Obj("Wardrobe", Room.transform));
            TableScene.Set(Room, "candlesPuzzle", Obj("WallCandles", Room.transform));
            Seat.events.Add(new NavigationEvent { direction = LookDirection.North, eventToTrigger = Room.TryReturnToBoard });
        }

        private NavigationZone3D Zone(string name, int x, int y)
        {
            NavigationZone3D zone = Obj(name).AddComponent<NavigationZone3D>();
            zone.transform.position = new Vector3(x * 10f, 0f, (2 - y) * 10f);
            Grid.zones[x, y] = zone;
            return zone;
        }
    }
}
