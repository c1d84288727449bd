/*
 * Builds small map areas by hand and checks the interactive pieces placed in them: a diary file
 * with its loading screen, the charging screen on its own, the rabbit trap, satellite dishes, the
 * telegrapher crank, the trader door lock, the well, the librarian scroll and the shop drones.
 * Most tests lay out the start area through StartAreaWith, load the scene, find the component with
 * InArea, and connect the generic button to the handler under test with Wire before clicking.
 * Components get their references by field name through Set during setup, and any prefab they load
 * is registered under its Resources path beforehand. Results are read from save data, story
 * events, animator states and which objects are active.
 */
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class MapInteractableTests : HoloTest
    {
        /// <summary>
        /// The start area holds one more thing: built by setup under the area, with a generic
        /// interactable named "Button".
        /// </summary>
        private void StartAreaWith(System.Action<GameObject, HoloMapGenericInteractable> setup)
        {
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) =>
            {
                // The button sits at (0.5, 0.5) in the area. Setup receives both the area object
                // and the button, so it can attach the component under test and point it at that
                // button.
                HoloMapGenericInteractable button = MakeNode<HoloMapGenericInteractable>(area, "Button", new Vector2(0.5f, 0.5f));
                setup(area, button);
            });
        }

        [Fact]
        public void TheDiaryFileLoadsThenShowsOneEntryAndAClickClosesIt()
        {
            StartAreaWith((area, button) =>
            {
                // The file uses the button as its interactable. Its loading screen carries a
                // charging screen with a linear 0-to-1 curve.
                HoloMapLukeFile file = button.gameObject.AddComponent<HoloMapLukeFile>();
                Set(file, "interactable", button);
                GameObject loading = new GameObject("LoadingScreen");
                HoloMapChargingScreen charging = loading.AddComponent<HoloMapChargingScreen>();
                charging.chargingText = Child(loading, "Label").AddComponent<TextMeshPro>();
                Set(charging, "percentText", Child(loading, "Percent").AddComponent<TextMeshPro>());
                Set(charging, "bar", Child(loading, "Bar").transform);
                Set(charging, "chargeCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
                // The loading screen and the diary entry are registered at the Resources paths the
                // file loads from, so the file finds them without real assets.
                Resources.Register("Prefabs/Map/HoloMapScreens/LoadingScreen", loading);
                Set(file, "loadingScreenPrefab", loading);
                GameObject entry = new GameObject("DiaryEntry");
                // The entry gets a TextMeshPro child so the loaded screen's text can be read back.
                Child(entry, "Text").AddComponent<TextMeshPro>();
                Resources.Register("Prefabs/Map/HoloMapScreens/HoloMapScreen_DiaryEntry_01", entry);
            });
            LoadPart3Scene();
            HoloMapLukeFile file = InArea<HoloMapLukeFile>();
            Wire(InArea<HoloMapGenericInteractable>(), file.OnInteracted);

            Click(file);
            // Clicking only starts the activate animation. The test then calls the keyframe
            // handler itself, as the folder reaching the map would.
            Assert.Equal("activate", file.GetComponent<Animator>().CurrentStateName);
            file.OnFolderHitMapKeyframe();
            // 3.5 seconds is longer than the roughly three seconds the charging screen needs in
            // the next test, so loading has finished before the asserts.
            EngineHost.RunSeconds(3.5f);

            // The clone of the diary prefab becomes the screen camera's background, the area's
            // saved lukeFileIndex reaches 1, and the view switches to HoloMapArial.
            Assert.Equal("DiaryEntry(Clone)", Map.ScreenCamera.CurrentAreaBackground.name);
            Assert.StartsWith("- June 6th, 2006 -", Map.ScreenCamera.CurrentAreaBackground.GetComponentInChildren<TextMeshPro>().text);
            Assert.Equal(1, Areas.CurrentArea.SaveData.lukeFileIndex);
            Assert.Equal(View.HoloMapArial, Views.CurrentView);

            // Clicking the map's full-screen interactable closes the entry: the view returns to
            // MapDefault and the background goes back to the area's own screen.
            Click(Get<GenericMainInputInteractable>(Map, "fullScreenInteractable"));
            Assert.Equal(View.MapDefault, Views.CurrentView);
            Assert.StartsWith("StartingArea_2_0_Screen", Map.ScreenCamera.CurrentAreaBackground.name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheChargingScreenStopsAt99Percent()
        {
            GameObject screen = new GameObject("Charging");
            HoloMapChargingScreen charging = null;
            // Built outside any map scene through EngineHost.Build, with a linear curve.
            EngineHost.Build(() =>
            {
                charging = screen.AddComponent<HoloMapChargingScreen>();
                Set(charging, "percentText", Child(screen, "Percent").AddComponent<TextMeshPro>());
                Set(charging, "bar", Child(screen, "Bar").transform);
                Set(charging, "chargeCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            });

            // The screen is still charging at 2.9 seconds and done by 3.1. Even then the text
            // reads 99%, not 100%.
            EngineHost.RunSeconds(2.9f);
            Assert.False(charging.Complete);
            EngineHost.RunSeconds(0.2f);

            Assert.True(charging.Complete);
            Assert.Equal("99%", Get<TextMeshPro>(charging, "percentText").text);
        }

        [Fact]
        public void TheRabbitTrapCatchesOnlyWhileTheRabbitIsInRange()
        {
            StartAreaWith((area, button) =>
            {
                // The trap uses the button as its trap, a hidden GainCurrency reward node at
                // (-0.5, 0.5), trap and rabbit animators, and a splash object.
                HoloMapPeltMinigame trap = area.AddComponent<HoloMapPeltMinigame>();
                Set(trap, "trapInteractable", button);
                Set(trap, "rewardNode", MakeNode<HoloMapNode>(area, "Reward", new Vector2(-0.5f, 0.5f), HoloMapNode.NodeDataType.GainCurrency));
                Set(trap, "trapAnim", Child(button.gameObject, "TrapModel").AddComponent<Animator>());
                Set(trap, "rabbitAnim", Child(area, "Rabbit").AddComponent<Animator>());
                Set(trap, "splashAnim", Child(area, "Splash"));
            });
            LoadPart3Scene();
            HoloMapPeltMinigame trap = InArea<HoloMapPeltMinigame>();
            HoloMapGenericInteractable button = InArea<HoloMapGenericInteractable>();
            Wire(button, trap.OnTrapPressed);
            GameObject reward = Areas.CurrentArea.transform.Find("Reward").gameObject;
            Assert.False(reward.activeSelf);

            // A press before the rabbit is in range does nothing: no reward, and the button stays
            // incomplete.
            Click(button);
            EngineHost.RunSeconds(0.5f);
            Assert.False(reward.activeSelf);
            Assert.False(button.Completed);

            // Calling the in-range keyframe by hand stands in for the rabbit animation reaching
            // that point. The next press then shows the reward and completes the button.
            trap.RabbitInRangeKeyframe();
            Click(button);
            EngineHost.RunSeconds(0.5f);

            Assert.True(reward.activeSelf);
            Assert.True(button.Completed);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The three cases are a plain dish, a temple dish and a wizard-area dish. Each has index 2
        /// and a 90 degree activated rotation.
        /// </summary>
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void ASatelliteDishTurnsOnAndSavesWhichDishItIs(bool temple, bool wizard)
        {
            Part3SaveData.Data.playerPos = new Part3SaveData.WorldPosition("NorthNeutralPath", 1, 1);
            // Removing the checkpoint lets the temple case show that activation adds it back.
            Part3SaveData.Data.reachedCheckpoints.Remove("NorthNeutralPath");
            // Since the player starts in this area, it is registered under its own name rather
            // than through StartAreaWith.
            RegisterArea("NorthNeutralPath_1_1", false, true, false, false, setup: (area, holo) =>
            {
                HoloMapGenericInteractable button = MakeNode<HoloMapGenericInteractable>(area, "Button", new Vector2(0.5f, 0.5f));
                HoloMapSatelliteDish dish = area.AddComponent<HoloMapSatelliteDish>();
                Set(dish, "templeSatellite", temple);
                Set(dish, "wizardAreaSatellite", wizard);
                Set(dish, "satelliteIndex", 2);
                Set(dish, "activatedRotation", 90f);
                Set(dish, "rotatingTransform", Child(area, "Dish").transform);
                Set(dish, "node", button);
                Set(dish, "particles", Child(area, "Particles").AddComponent<ParticleSystem>());
            });
            LoadPart3Scene();
            HoloMapSatelliteDish dish = InArea<HoloMapSatelliteDish>();
            Wire(InArea<HoloMapGenericInteractable>(), dish.OnInteracted);

            Click(InArea<HoloMapGenericInteractable>());
            EngineHost.RunSeconds(1f);

            // After reloading the save, only a plain dish sets techAreaSatellitesOn[2]. A temple
            // dish completes the temple event and reaches the checkpoint, and a wizard dish
            // completes the tech-area unlock.
            SaveManager.LoadFromFile();
            Assert.Equal(!temple && !wizard, Part3SaveData.Data.techAreaSatellitesOn[2]);
            Assert.Equal(temple, StoryEventsData.EventCompleted(StoryEvent.HoloTechTempleSatelliteActivated));
            Assert.Equal(temple, Part3SaveData.Data.reachedCheckpoints.Contains("NorthNeutralPath"));
            Assert.Equal(wizard, StoryEventsData.EventCompleted(StoryEvent.HoloTechAreaUnlocked));
            // Every case turns the dish to 90 degrees about y (compared to two decimal places) and
            // shows the particles.
            Assert.Equal(90f, Get<Transform>(dish, "rotatingTransform").localEulerAngles.y, 2);
            Assert.True(Get<ParticleSystem>(dish, "particles").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false, "jitter")]
        [InlineData(true, "activate")]
        public void TheTelegrapherCrankStartsTheBossOnlyOnceTheTempleDishIsOn(bool templeDishOn, string bossAnimState)
        {
            // With the temple dish event set, cranking plays activate on the boss, locks the view
            // and shows the battle text. Without it the boss only jitters, the view stays unlocked
            // and no battle text appears.
            if (templeDishOn)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.HoloTechTempleSatelliteActivated, false, false);
            }
            StartAreaWith((area, button) =>
            {
                HoloMapTelegrapherArmCrank crank = area.AddComponent<HoloMapTelegrapherArmCrank>();
                Set(crank, "crank", button.transform);
                Set(crank, "bossAnim", Child(area, "Telegrapher").AddComponent<Animator>());
                // The boss node sits at the area's origin as a BossBattle node.
                Set(crank, "bossNode", MakeNode<HoloMapBossNode>(area, "Boss", Vector2.zero, HoloMapNode.NodeDataType.BossBattle));
            });
            LoadPart3Scene();
            HoloMapTelegrapherArmCrank crank = InArea<HoloMapTelegrapherArmCrank>();
            Wire(InArea<HoloMapGenericInteractable>(), crank.OnHandleCranked);

            Click(InArea<HoloMapGenericInteractable>());
            EngineHost.RunSeconds(1f);

            Assert.Equal(bossAnimState, Get<Animator>(crank, "bossAnim").CurrentStateName);
            Assert.Equal(templeDishOn ? ViewLockState.Locked : ViewLockState.Unlocked, Views.Controller.LockState);
            Assert.Equal(templeDishOn, Get<GameObject>(Map.ScreenCamera, "battleTextObject").activeSelf);
        }

        [Fact]
        public void TheTraderDoorOpensForGood()
        {
            StartAreaWith((area, button) =>
            {
                HoloMapTraderDoorLock door = area.AddComponent<HoloMapTraderDoorLock>();
                Set(door, "anim", Child(area, "Lock").AddComponent<Animator>());
                Set(door, "node", button);
            });
            LoadPart3Scene();
            HoloMapGenericInteractable button = InArea<HoloMapGenericInteractable>();
            Wire(button, InArea<HoloMapTraderDoorLock>().OnActivated);

            Click(button);
            // After 1.2 seconds the Lock child is gone from the area and the shop room event is
            // complete.
            EngineHost.RunSeconds(1.2f);

            Assert.Null(Areas.CurrentArea.transform.Find("Lock"));
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.FactoryShopRoomUnlocked));
            // Loading the same position again shows the lock stays gone after a rebuild, not just
            // in the live area; two frames let the area come up.
            Areas.MoveToAreaDirectly(Part3SaveData.Data.playerPos);
            EngineHost.RunFrames(2);
            Assert.Null(Areas.CurrentArea.transform.Find("Lock"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void EachUpwardCrankOfTheWellDredgesTheQuillThenTheCoinThenNothing()
        {
            StartAreaWith((area, button) =>
            {
                // The well gets a handle animator, a mouth marker where items start, one end
                // marker per item, and two hidden GainCurrency nodes in order, quill then coin.
                HoloMapWell well = area.AddComponent<HoloMapWell>();
                Set(well, "anim", Child(area, "Handle").AddComponent<Animator>());
                Set(well, "itemStartMarker", Child(area, "WellMouth").transform);
                Set(well, "itemEndMarkers", new[] { Child(area, "QuillEnd").transform, Child(area, "CoinEnd").transform });
                HoloMapNode quill = MakeNode<HoloMapNode>(area, "Quill", Vector2.zero, HoloMapNode.NodeDataType.GainCurrency);
                HoloMapNode coin = MakeNode<HoloMapNode>(area, "Coin", Vector2.zero, HoloMapNode.NodeDataType.GainCurrency);
                quill.gameObject.SetActive(false);
                coin.gameObject.SetActive(false);
                Set(well, "itemNodes", new MapNode[] { quill, coin });
            });
            LoadPart3Scene();
            HoloMapWell well = InArea<HoloMapWell>();
            GameObject quill = Areas.CurrentArea.transform.Find("Quill").gameObject;
            GameObject coin = Areas.CurrentArea.transform.Find("Coin").gameObject;

            // The first crank shows only the quill. The coin shows only after the next pair of
            // cranks.
            well.OnHandleCranked();
            EngineHost.RunSeconds(0.5f);
            Assert.True(quill.activeSelf);
            Assert.False(coin.activeSelf);
            well.OnHandleCranked();
            well.OnHandleCranked();
            EngineHost.RunSeconds(0.5f);
            Assert.True(coin.activeSelf);
            // The last pair of cranks adds nothing. Five cranks in all leave the handle in the up
            // state and both dredged flags set.
            well.OnHandleCranked();
            well.OnHandleCranked();

            Assert.Equal("up", Get<Animator>(well, "anim").CurrentStateName);
            Assert.True(Part3SaveData.Data.wellDredgedQuill && Part3SaveData.Data.wellDredgedCoin);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SigningTheLibrarianScrollMakesTheNorthDoorAppear(bool quillFound)
        {
            // The found-quill flag decides which scroll shows at load: the default scroll without
            // the quill, or the quill-found scroll (the button) with it. The north door is hidden
            // either way.
            Part3SaveData.Data.foundUndeadTempleQuill = quillFound;
            StartAreaWith((area, button) =>
            {
                HoloMapLibrarianRoom room = area.AddComponent<HoloMapLibrarianRoom>();
                Set(room, "defaultScroll", Child(area, "DefaultScroll"));
                Set(room, "quillFoundScroll", button.gameObject);
                Set(room, "northDoorNode", Child(area, "NorthDoor"));
            });
            LoadPart3Scene();
            HoloMapLibrarianRoom room = InArea<HoloMapLibrarianRoom>();
            Assert.False(Get<GameObject>(room, "northDoorNode").activeSelf);
            Assert.Equal(!quillFound, Get<GameObject>(room, "defaultScroll").activeSelf);
            Assert.Equal(quillFound, Get<GameObject>(room, "quillFoundScroll").activeSelf);

            // Signing shows the north door and saves the signed flag in both cases.
            room.OnSignedScroll();

            Assert.True(Get<GameObject>(room, "northDoorNode").activeSelf);
            Assert.True(Part3SaveData.Data.undeadTempleSignedScroll);
        }

        [Fact]
        public void ShopDronesStayGroundedUntilTheirWorldIsReached()
        {
            HoloMapShop shop = null;
            StartAreaWith((area, button) =>
            {
                shop = area.AddComponent<HoloMapShop>();
                // The drone, grounded-drone and node lists are parallel: index 0 belongs to
                // StartingArea and index 1 to NorthNeutralPath.
                Set(shop, "specialNodeDrones", new List<Transform> { Child(area, "Drone0").transform, Child(area, "Drone1").transform });
                Set(shop, "specialNodeDronesGrounded", new List<Transform> { Child(area, "Grounded0").transform, Child(area, "Grounded1").transform });
                Set(shop, "specialNodes", new List<Transform> { Child(area, "Node0").transform, Child(area, "Node1").transform });
                Child(area, "Grounded0").SetActive(false);
            });
            // The world data names its area prefabs, so it loads once this area is registered.
            Set(shop, "specialNodeWorlds", new List<HoloMapWorldData> { HoloMapDataLoader.GetWorldById("StartingArea"), HoloMapDataLoader.GetWorldById("NorthNeutralPath") });
            LoadPart3Scene();
            Transform area = Areas.CurrentArea.transform;

            // Only the start world counts as reached here. Its drone and node show, while the
            // second world's drone and node are hidden and its grounded drone shows.
            Assert.True(area.Find("Drone0").gameObject.activeSelf);
            Assert.True(area.Find("Node0").gameObject.activeSelf);
            Assert.False(area.Find("Drone1").gameObject.activeSelf);
            Assert.False(area.Find("Node1").gameObject.activeSelf);
            Assert.True(area.Find("Grounded1").gameObject.activeSelf);
        }
    }
}
