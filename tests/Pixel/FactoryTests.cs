/*
 * Lays a straight conveyor belt in a test scene and drives the factory's riders and NPCs along it,
 * checking sprites, rider lists, sounds and the player's control at set times. Prefab builds wired
 * prefabs, and Point places belt points on the x axis. LoadFactory joins those points into a
 * ConveyorBeltMover fed by a ConveyorBeltSpawner whose PartsRider prefab carries the Bot prefab.
 * The mover, spawner and scanner fields are filled in by LoadFactory's scene callback, so tests
 * read them only after loading. Each test's extras run last, so it can change spawner settings or
 * add NPCs tied to the same mover. RunNoting advances frames while recording the names of Sound_
 * audio sources.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The tech temple's conveyor factory and the robots that leave it.
    /// </summary>
    public class FactoryTests : EngineTest
    {
        /// <summary>
        /// Name of the belt's room transform, which the stamper, assembler and scanner points
        /// receive as their room. It also serves as the saved tech temple room id in the case that
        /// expects sound.
        /// </summary>
        private const string ROOM = "FactoryFloor";

        private ConveyorBeltMover mover;

        private ConveyorBeltSpawner spawner;

        private ScannerPoint scanner;

        /// <summary>
        /// Each Sound_ name seen by RunNoting is added once. xUnit creates a new test class
        /// instance per test, so every test starts with an empty list.
        /// </summary>
        private readonly List<string> sounds = new List<string>();

        /// <summary>
        /// Inside EngineHost.Build, creates an object with a SpriteRenderer and a T, lets setup
        /// fill T's fields before Wire runs, then turns the object into a prefab and returns it.
        /// setup may be null.
        /// </summary>
        private static GameObject Prefab<T>(string name, System.Action<T> setup = null) where T : Component
        {
            GameObject prefab = null;
            EngineHost.Build(() =>
            {
                prefab = new GameObject(name);
                prefab.AddComponent<SpriteRenderer>();
                T component = prefab.AddComponent<T>();
                setup?.Invoke(component);
                Wire(component);
                EngineHost.MakePrefab(prefab);
            });
            return prefab;
        }

        /// <summary>
        /// Places a point of type T at (x, 0), so all points share one line, then applies setup
        /// before wiring and returns the wired point.
        /// </summary>
        private static T Point<T>(string name, float x, System.Action<T> setup = null) where T : ConveyorBeltPoint
        {
            T point = new GameObject(name).AddComponent<T>();
            point.transform.position = new Vector3(x, 0f);
            setup?.Invoke(point);
            return Wire(point);
        }

        /// <summary>
        /// A belt along x from a materials spawner at 0: smelter at 1, stamper at 2, assembler at 3,
        /// scanner at 4 and the drop at 5.
        /// </summary>
        private PixelWorldScene LoadFactory(System.Action<PixelWorldScene> extras = null)
        {
            // The bot prefab is made first because the parts prefab's botPrefab must already point
            // to it.
            GameObject bot = Prefab<BotRider>("Bot");
            GameObject parts = Prefab<PartsRider>("Parts", x => x.botPrefab = bot);
            return PixelWorldScene.Load("GBC_Factory", s =>
            {
                Transform room = new GameObject(ROOM).transform;
                mover = new GameObject("Belt").AddComponent<ConveyorBeltMover>();
                List<ConveyorBeltPoint> points = new List<ConveyorBeltPoint>
                {
                    Point<SmelterPoint>("Smelter", 1f),
                    Point<StamperPoint>("Stamper", 2f, x => Set(x, "room", room)),
                    Point<AssemblerPoint>("Assembler", 3f, x => { Set(x, "room", room); Set(x, "mover", mover); }),
                    Point<ScannerPoint>("Scanner", 4f, x => Set(x, "room", room)),
                    Point<DropPoint>("Drop", 5f),
                };
                // Index 3 of the list is the ScannerPoint, kept so the scan test can read its
                // renderer.
                scanner = (ScannerPoint)points[3];
                Set(mover, "points", points);
                // The RunNoting spans in the tests are timed against this speed and the one-unit
                // spacing of the points.
                Set(mover, "moveSpeed", 2f);
                Wire(mover);
                spawner = new GameObject("Spawner").AddComponent<ConveyorBeltSpawner>();
                Set(spawner, "mover", mover);
                Set(spawner, "riderPrefabs", new List<GameObject> { parts });
                Set(spawner, "isMaterialsSpawner", true);
                // Tests that need riders to arrive sooner shorten timerDuration in their extras.
                Set(spawner, "timerDuration", 100f);
                // extras runs after the defaults above, so any Set calls it makes replace them.
                extras?.Invoke(s);
            });
        }

        /// <summary>
        /// Runs seconds × 60 frames, so 2 seconds is 120 frames. After each frame it scans every
        /// AudioSource and adds any name starting with Sound_ that is not already listed; sources
        /// are only seen between frames.
        /// </summary>
        private void RunNoting(float seconds)
        {
            for (int i = 0; i < seconds * 60f; i++)
            {
                EngineHost.RunFrame();
                foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
                {
                    if (source.name.StartsWith("Sound_") && !sounds.Contains(source.name))
                    {
                        sounds.Add(source.name);
                    }
                }
            }
        }

        /// <summary>
        /// The same run is made with the saved room equal to the belt's room and with another room.
        /// The ring and shot sounds are expected only in the first case.
        /// </summary>
        [Theory]
        [InlineData(ROOM, true)]
        [InlineData("Office", false)]
        public void PartsAreMeltedStampedAssembledIntoABotScannedAndDroppedWithSoundOnlyInTheSavedRoom(string savedRoom, bool heard)
        {
            SaveData.Data.techTemple.roomId = savedRoom;
            LoadFactory();
            EngineHost.RunFrame();
            // Takes the first rider the mover lists, or, if it lists none, any PartsRider in the
            // scene.
            PartsRider parts = (PartsRider)mover.Riders.Find(x => true) ?? Object.FindObjectOfType<PartsRider>();
            Assert.Equal(Get<Sprite>(parts, "materialsSprite"), parts.GetComponent<SpriteRenderer>().sprite);

            // Each span carries the rider past the next point. After 0.55s it shows the melted
            // sprite, after another 0.7s the parts sprite with its molten layer on, and after 0.5s
            // more the parts rider is gone and a BotRider exists.
            RunNoting(0.55f);
            Assert.Equal(Get<Sprite>(parts, "meltedSprite"), parts.GetComponent<SpriteRenderer>().sprite);
            RunNoting(0.7f);
            Assert.Equal(Get<Sprite>(parts, "partsSprite"), parts.GetComponent<SpriteRenderer>().sprite);
            Assert.True(Get<SpriteRenderer>(parts, "moltenLayer").enabled);
            RunNoting(0.5f);
            // Unity's overloaded == makes a destroyed object compare equal to null, which is how
            // the rider's removal is checked.
            Assert.True(parts == null);
            BotRider bot = Object.FindObjectOfType<BotRider>();
            Assert.NotNull(bot);
            // Half a second later the bot shows its dead sprite and the scanner shows the bot's
            // scanner sprite. Two more seconds carry the bot past the drop, where it is destroyed.
            RunNoting(0.5f);
            Assert.Equal(bot.deadSprite, bot.GetComponent<SpriteRenderer>().sprite);
            Assert.Equal(bot.scannerSprite, Get<SpriteRenderer>(scanner, "scannerSpriteRenderer").sprite);
            RunNoting(2f);

            Assert.True(bot == null);
            Assert.Equal(heard, sounds.Contains("Sound_toneless_ring"));
            Assert.Equal(heard, sounds.Contains("Sound_toneless_shot"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void DredgerDropsItsHaulOnTheBeltAndTheSpecialBotOnceAfterItsBattle()
        {
            DredgingMachine machine = null;
            DredgerNPC dredger = null;
            GameObject special = Prefab<PartsRider>("SpecialBot");
            PixelWorldScene scene = LoadFactory(s =>
            {
                // Switches the spawner from materials to dredge mode, and hands it to a
                // DredgingMachine with a 2-second timer and the special bot prefab.
                Set(spawner, "isMaterialsSpawner", false);
                Set(spawner, "isDredgeSpawner", true);
                machine = new GameObject("Dredger").AddComponent<DredgingMachine>();
                Set(machine, "spawner", spawner);
                Set(machine, "specialBotPrefab", special);
                Set(machine, "timerDuration", 2f);
                Wire(machine);
                dredger = new GameObject("DredgerNPC").AddComponent<DredgerNPC>();
                Set(dredger, "dredgingMachine", machine);
                Wire(dredger);
            });
            EngineHost.RunFrame();
            // Destroys the first PartsRider found and runs a frame so Unity's deferred destruction
            // takes effect. The next PartsRider found is then the dredged one.
            Object.Destroy(Object.FindObjectOfType<PartsRider>().gameObject);
            EngineHost.RunFrame();

            // After 1.35 seconds a dredged rider with the dredged sprite is in the mover's rider
            // list.
            EngineHost.RunSeconds(1.35f);
            PartsRider dredged = Object.FindObjectOfType<PartsRider>();
            Assert.Equal(Get<Sprite>(dredged, "dredgedSprite"), dredged.GetComponent<SpriteRenderer>().sprite);
            Assert.Contains(dredged, mover.Riders);

            // Waits up to 600 frames for the player to be enabled and for a rider whose name
            // starts with SpecialBot, which is how Unity names clones of that prefab.
            dredger.DoPostBattleSequence();
            scene.RunUntil(() => scene.Player.enabled && Object.FindObjectsOfType<PartsRider>().Length > 0 && System.Array.Exists(Object.FindObjectsOfType<PartsRider>(), x => x.name.StartsWith("SpecialBot")), 600);
            AssertNoEngineErrors();
        }

        [Fact]
        public void BeatenSmelterBotClimbsOntoTheBeltInPlaceOfTheNearestRider()
        {
            SmelterNPC smelter = null;
            ConveyorBeltRider body = null;
            PixelWorldScene scene = LoadFactory(s =>
            {
                // Shortens the spawn timer to 0.4 seconds for the one-second wait below.
                Set(spawner, "timerDuration", 0.4f);
                CardBattleNPC npc = PixelWorldScene.MakeVolume<CardBattleNPC>("SmelterBattle", x => x.gameObject.AddComponent<ObjectSaveState>());
                // The battle volume and the conveyor marker both sit at x = 2, the stamper point's
                // x.
                npc.transform.position = new Vector3(2f, -0.5f);
                smelter = new GameObject("Smelter").AddComponent<SmelterNPC>();
                body = new GameObject("Body").AddComponent<ConveyorBeltRider>();
                body.gameObject.AddComponent<SpriteRenderer>();
                body.transform.SetParent(smelter.transform);
                // The body rider starts inactive as a child of the smelter, and is expected to end
                // up in the mover's rider list.
                body.gameObject.SetActive(false);
                Set(smelter, "bodyRider", body);
                Set(smelter, "npcVolume", npc);
                Set(smelter, "mover", mover);
                Wire(smelter);
                Get<Transform>(smelter, "conveyorMarker").position = new Vector3(2f, -1f);
            });
            EngineHost.RunSeconds(1f);

            // Suicide takes control from the player and hides the default body at once. Half a
            // second later control is back and the body is a rider on the belt.
            smelter.Suicide();
            Assert.False(scene.Player.enabled);
            Assert.False(Get<GameObject>(smelter, "defaultBody").activeSelf);
            EngineHost.RunSeconds(0.5f);
            Assert.True(scene.Player.enabled);
            Assert.Contains(body, mover.Riders);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ProspectorJumpsOntoHisRockAndStaysThereOnceBeaten()
        {
            ProspectorNPC prospector = null;
            System.Action<PixelWorldScene> build = s =>
            {
                prospector = new GameObject("Prospector").AddComponent<ProspectorNPC>();
                Set(prospector, "npcSaveState", prospector.gameObject.AddComponent<ObjectSaveState>());
                Wire(prospector);
                Get<GameObject>(prospector, "defeatedBody").SetActive(false);
            };
            // Uses the mine scene instead of the factory, adding only the prospector.
            PixelWorldScene.Load("GBC_Mine", build);
            EngineHost.RunFrame();
            Transform button = Get<Transform>(prospector, "collisionButton");

            // At 0.4 seconds into the jump the default body is at y 0.3 to 0.41. By 0.6 seconds it
            // has been swapped for the defeated body, and the collision button is at y 0.25 to
            // three decimals.
            prospector.JumpUpToRock();
            EngineHost.RunSeconds(0.4f);
            Assert.InRange(Get<GameObject>(prospector, "defaultBody").transform.position.y, 0.3f, 0.41f);
            EngineHost.RunSeconds(0.2f);
            Assert.False(Get<GameObject>(prospector, "defaultBody").activeSelf);
            Assert.True(Get<GameObject>(prospector, "defeatedBody").activeSelf);
            Assert.Equal(0.25f, button.position.y, 3);

            // Marks the save state as beaten and reloads the mine. The defeated body is active
            // after a single frame.
            prospector.GetComponent<ObjectSaveState>().State.boolVal = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("GBC_Mine");
            EngineHost.RunFrame();
            Assert.True(Get<GameObject>(prospector, "defeatedBody").activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void BeatenInspectorKnocksARiderOffTheBeltWithItsHead()
        {
            InspectorNPC inspector = null;
            ConveyorBeltRider head = null;
            PixelWorldScene scene = LoadFactory(s =>
            {
                Set(spawner, "timerDuration", 0.3f);
                CardBattleNPC npc = PixelWorldScene.MakeVolume<CardBattleNPC>("InspectorBattle", x => x.gameObject.AddComponent<ObjectSaveState>());
                inspector = new GameObject("Inspector").AddComponent<InspectorNPC>();
                head = new GameObject("Head").AddComponent<ConveyorBeltRider>();
                head.gameObject.AddComponent<SpriteRenderer>();
                head.transform.SetParent(inspector.transform);
                // The head starts as a child of the inspector at (1.5, 1). Its marker is at (1.5,
                // 0) on the belt, between the smelter and the stamper.
                head.transform.position = new Vector3(1.5f, 1f);
                Set(inspector, "headRider", head);
                Set(inspector, "npcVolume", npc);
                Set(inspector, "mover", mover);
                Wire(inspector);
                Get<Transform>(inspector, "headConveyorMarker").position = new Vector3(1.5f, 0f);
            });
            EngineHost.RunFrame();

            // Suicide puts the animator in its die state and takes control from the player. Once
            // control returns, the head is a belt rider with no parent.
            inspector.Suicide();
            Assert.Equal("die", Get<Animator>(inspector, "anim").CurrentStateName);
            Assert.False(scene.Player.enabled);
            scene.RunUntil(() => scene.Player.enabled, 600);
            EngineHost.RunFrame();

            Assert.Contains(head, mover.Riders);
            Assert.Null(head.transform.parent);
            AssertNoEngineErrors();
        }
    }
}
