using System;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using UnityEngine;

namespace Tests.Explore
{
    /// <summary>
    /// A first-person room as its scene holds it: the player's rig and a navigation grid of the
    /// Seat [0,2] at the table, the Hall [1,2] east of it and the Corner [1,1] north of the hall.
    /// Build() makes the Part 1 cabin (Tests.Run.TableScene; the seat's first event, facing north,
    /// returns to the board), Crypt() the crypt scene on the battle table.
    /// </summary>
    public class Cabin
    {
        public TableScene Scene;
        public BattleScene Battle;
        public FirstPersonController Player;
        public NavigationGrid Grid;
        public NavigationZone3D Seat, Hall, Corner;
        public CabinManager Room;
        public GrimoraGameFlowManager Crypt;

        public static Cabin Build(Action<Cabin> extra = null)
        {
            GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.PostTutorial);
            SaveManager.SaveFile.NewPart1Run();
            RunState.Run.runIntroCompleted = true;
            Cabin c = new Cabin();
            TableScene.Build(s =>
            {
                c.Scene = s;
                c.Battle = s.Battle;
                c.BuildPlayer();
                c.Room = UnityEngine.Object.FindObjectOfType<CabinManager>();
                Set(c.Room, "hangingLightFlame", Child<Animator>("Flame", c.Room));
                Set(c.Room, "puzzleWardrobe", Obj("Wardrobe", c.Room.transform));
                Set(c.Room, "candlesPuzzle", Obj("WallCandles", c.Room.transform));
                c.Seat.events.Add(new NavigationEvent { direction = LookDirection.North, eventToTrigger = c.Room.TryReturnToBoard });
                extra?.Invoke(c);
            });
            return c;
        }

        /// <summary>
        /// The crypt: its area manager and flow (candles, gravestone zone, one extra light) on the
        /// battle table, loaded as the scene "finale_grimora".
        /// </summary>
        public static Cabin BuildCrypt(Action<Cabin> extra = null, string scene = "finale_grimora", Action<Cabin> flow = null)
        {
            Cabin c = new Cabin();
            BattleScene.BuildScene(scene, s =>
            {
                c.Battle = s;
                c.BuildPlayer();
                CryptManager room = Obj("Crypt").AddComponent<CryptManager>();
                foreach (string light in new[] { "handLight", "hangingLight", "hangingCardsLight" })
                {
                    Set(room, light, Child<Light>(light, room));
                }
                ScreenColorEffect color = Child<ScreenColorEffect>("Color", UnityEngine.Object.FindObjectOfType<ScreenEffectsLayer>());
                Set(color, "colorRenderer", color.gameObject.AddComponent<SpriteRenderer>());
                if (flow != null)
                {
                    flow(c);
                    return;
                }
                c.Crypt = Obj("GameFlowManager").AddComponent<GrimoraGameFlowManager>();
                Parts(c.Crypt, "gameTableCandlesParent", "gravestoneNavZone");
                Child<Animator>("Candle", Get<GameObject>(c.Crypt, "gameTableCandlesParent").transform);
                Set(c.Crypt, "mainEnvironmentLight", Child<Light>("Moon", c.Crypt));
                Set(c.Crypt, "additionalEnvironmentLights", new List<Light> { Child<Light>("Lamp", c.Crypt) });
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
        /// From the seat facing north, the up key returns to the table.
        /// </summary>
        public void ReturnToTable()
        {
            Player.LookAtDirection(LookDirection.North, true);
            Input.TapKey(KeyCode.UpArrow);
            TableScene.RunClickingThrough(() => Scene.Flow.CurrentGameState == GameState.Map && !Scene.Flow.Transitioning);
        }

        /// <summary>
        /// The line the text box shows.
        /// </summary>
        public static string Line
        {
            get { return Get<UnityEngine.UI.Text>(TextDisplayer.Instance, "textMesh").text; }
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
                Set(component, "interactableFromZones", new List<NavigationZone> { zone });
                Set(component, "interactableFromDirections", new List<LookDirection> { facing });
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
        /// Sets each named field of the target to a new inactive child object.
        /// </summary>
        public static void Parts(Component target, params string[] fields)
        {
            foreach (string field in fields)
            {
                GameObject part = Obj(field, target.transform);
                part.SetActive(false);
                Set(target, field, part);
            }
        }

        public static GameObject Obj(string name, Transform parent = null)
        {
            return TableScene.Obj(name, parent);
        }

        public static T Child<T>(string name, Component parent) where T : Component
        {
            return TableScene.Child<T>(name, parent.transform);
        }

        private static void Set(object target, string field, object value)
        {
            BattleScene.SetField(target, field, value);
        }

        private static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }

        private void BuildPlayer()
        {
            GameObject player = Obj("FirstPersonController");
            Player = player.AddComponent<FirstPersonController>();
            Player.enabled = false;
            Set(player.AddComponent<FirstPersonItemHolder>(), "heldItemParent", Obj("HeldItem", player.transform).transform);
            Set(player.AddComponent<FirstPersonAnimationController>(), "pixelCamera", TableScene.Child<Camera>("PixelCamera", player.transform));
            Grid = Obj("NavigationGrid").AddComponent<NavigationGrid>();
            Seat = Zone("Seat", 0, 2);
            Hall = Zone("Hall", 1, 2);
            Corner = Zone("Corner", 1, 1);
            Set(Player, "currentZone", Seat);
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
