/*
 * Builds a first-person test room and the input helpers the explore tests use. Build sets up a
 * fresh Part 1 run before calling TableScene.Build, while BuildOnTable reuses a battle scene. Both
 * run BuildPlayer inside the scene callback, which fills Seat, Hall and Corner before the caller's
 * callback sees the Cabin. EnterFirstPerson waits on the table scene's map, so it needs a Cabin
 * from Build. Add gives every object a BoxCollider, and Hover aims the pointer at that collider.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using UnityEngine;
using static Tests.Battle.BattleScene;
using static Tests.Pixel.SceneWiring;

namespace Tests.Explore
{
    /// <summary>
    /// A first-person room: the player's rig and a grid of the Seat [0,2] at the table, the Hall
    /// [1,2] east of it and the Corner [1,1] north of the hall. Build() makes the Part 1 cabin
    /// (Tests.Run.TableScene; the seat's event facing north returns to the board), BuildOnTable()
    /// a scene on the battle table.
    /// </summary>
    public class Cabin
    {
        public TableScene Scene;
        public BattleScene Battle;
        public FirstPersonController Player;
        public NavigationZone3D Seat, Hall, Corner;
        public CabinManager Room;

        public static Cabin Build(Action<Cabin> extra = null)
        {
            // The run state is reset before the scene exists, so the callback below sees a new
            // Part 1 run with its intro already marked done.
            GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.PostTutorial);
            SaveManager.SaveFile.NewPart1Run();
            RunState.Run.runIntroCompleted = true;
            Cabin c = new Cabin();
            TableScene.Build(s =>
            {
                c.Scene = s;
                c.BuildPlayer(s.Battle);
                c.Room = UnityEngine.Object.FindObjectOfType<CabinManager>();
                Set(c.Room, "hangingLightFlame", Child<Animator>("Flame", c.Room));
                // puzzleWardrobe and candlesPuzzle become inactive child objects of the cabin
                // manager; see Parts.
                Parts(c.Room, "puzzleWardrobe", "candlesPuzzle");
                // The seat's north-facing event is added before extra runs, so callers can rely on
                // ReturnToTable.
                c.Seat.events.Add(new NavigationEvent { direction = LookDirection.North, eventToTrigger = c.Room.TryReturnToBoard });
                extra?.Invoke(c);
            });
            return c;
        }

        // A scene on the battle table (Tests.Battle.BattleScene) with the rig; setup adds its own objects.
        public static Cabin BuildOnTable(string scene, Action<Cabin> setup)
        {
            Cabin c = new Cabin();
            BattleScene.BuildScene(scene, s =>
            {
                c.BuildPlayer(s);
                Set(Child<ScreenColorEffect>("Color", UnityEngine.Object.FindObjectOfType<ScreenEffectsLayer>()), "colorRenderer", Obj("Overlay").AddComponent<SpriteRenderer>());
                setup(c);
            });
            return c;
        }

        // From the unrolled map, the look-down key stands the player up at the seat.
        public Cabin EnterFirstPerson()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.FirstPersonNavigation);
            // Both waits are bounded at 1200. The down key is tapped only once the map has
            // finished unrolling and no transition is running.
            EngineHost.RunUntil(() => Scene.Map.FullyUnrolled && !Scene.Flow.Transitioning, 1200);
            Input.TapKey(KeyCode.DownArrow);
            EngineHost.RunUntil(() => Scene.Flow.CurrentGameState == GameState.FirstPerson3D && !Scene.Flow.Transitioning, 1200);
            EngineHost.RunSeconds(0.3f);
            return this;
        }

        // From the seat facing north, the up key returns to the table.
        public void ReturnToTable()
        {
            Player.LookAtDirection(LookDirection.North, true);
            Input.TapKey(KeyCode.UpArrow);
            TableScene.RunClickingThrough(() => Scene.Flow.CurrentGameState == GameState.Map && !Scene.Flow.Transitioning);
        }

        public static bool Done(StoryEvent e) => StoryEventsData.EventCompleted(e);

        /// <summary>
        /// Reads the current text through the displayer's textMesh field.
        /// </summary>
        public static string Line => Get<UnityEngine.UI.Text>(TextDisplayer.Instance, "textMesh").text;

        public static void Click(Component target)
        {
            Hover(target);
            Input.TapKey(KeyCode.Mouse0);
            EngineHost.RunFrames(3);
        }

        public static CursorType Hover(Component target)
        {
            // The pointer hit is the target's own Collider, so a target with no collider leaves
            // the hit null.
            Physics.PointerHit = target.GetComponent<Collider>();
            EngineHost.RunFrame();
            // One frame runs first, so the returned cursor reflects the new hover target.
            return InteractionCursor.Instance.MainCursorType;
        }

        public static void Press(KeyCode key, float seconds = 0.3f)
        {
            Input.TapKey(key);
            EngineHost.RunSeconds(seconds);
        }

        // A clickable T in a zone; a cabin interactable is usable from there facing the direction.
        public static T Add<T>(string name, NavigationZone3D zone, LookDirection facing = LookDirection.North, Transform parent = null) where T : Component
        {
            GameObject obj = Obj(name, parent != null ? parent : zone.transform);
            obj.AddComponent<BoxCollider>();
            T component = obj.AddComponent<T>();
            // Only CabinInteractable components get the single zone and facing they can be used
            // from. Any other T keeps just its collider.
            if (component is CabinInteractable)
            {
                Set(component, "interactableFromZones", new List<NavigationZone> { zone });
                Set(component, "interactableFromDirections", new List<LookDirection> { facing });
            }
            return component;
        }

        public static T ShelfItem<T>(string name, NavigationZone3D zone, LookDirection facing) where T : HoldableInteractable
        {
            // The shelf takes the given facing, while the item is added with Add's default facing
            // of North, nested under the shelf in the same zone.
            return Add<T>(name, zone, parent: Add<ShelfInteractable>(name + "Shelf", zone, facing).transform);
        }

        public static void Parts(Component target, params string[] fields)
        {
            foreach (string field in fields)
            {
                // Each named field gets a new child object of the same name, which is then
                // switched off, so every listed part starts hidden.
                Set(target, field, Obj(field, target.transform));
                Get<GameObject>(target, field).SetActive(false);
            }
        }

        public static T Child<T>(string name, Component parent) where T : Component
        {
            return BattleScene.Child<T>(name, parent.transform);
        }

        private static void Set(object target, string field, object value)
        {
            BattleScene.SetField(target, field, value);
        }

        private void BuildPlayer(BattleScene battle)
        {
            Battle = battle;
            GameObject player = Obj("FirstPersonController");
            Player = player.AddComponent<FirstPersonController>();
            Player.enabled = false;
            // The item holder gets a HeldItem child as its heldItemParent, and the animation
            // controller gets a PixelCamera child of the player.
            Set(player.AddComponent<FirstPersonItemHolder>(), "heldItemParent", Obj("HeldItem", player.transform).transform);
            Set(player.AddComponent<FirstPersonAnimationController>(), "pixelCamera", Child<Camera>("PixelCamera", Player));
            NavigationGrid grid = Obj("NavigationGrid").AddComponent<NavigationGrid>();
            Seat = Zone(grid, "Seat", 0, 2);
            Hall = Zone(grid, "Hall", 1, 2);
            Corner = Zone(grid, "Corner", 1, 1);
            Set(Player, "currentZone", Seat);
        }

        private static NavigationZone3D Zone(NavigationGrid grid, string name, int x, int y)
        {
            NavigationZone3D zone = Obj(name).AddComponent<NavigationZone3D>();
            // Grid x maps to world x and grid y runs backwards along z, at 10 units per cell. Seat
            // (0,2) lands at (0,0,0), Hall (1,2) at (10,0,0) and Corner (1,1) at (10,0,10).
            zone.transform.position = new Vector3(x * 10f, 0f, (2 - y) * 10f);
            grid.zones[x, y] = zone;
            return zone;
        }
    }
}
