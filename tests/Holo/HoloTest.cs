/*
 * Builds the Part 3 cabin scene from plain GameObjects: each manager gets the child objects it
 * uses, and its private fields are assigned by name through Set. The constructor registers the
 * area prefabs and a bloodstain prefab in the Resources registry before any scene exists.
 * LoadPart3Scene then registers a builder for "Part3_Cabin" that runs BuildScene and an optional
 * extra action, loads the scene, and runs frames until the map has unrolled. After that, tests
 * drive the map with Click, DirectionNode and InArea, which all read Areas.CurrentArea. Node ids
 * come from one counter per test instance.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Tests.Holo
{
    /// <summary>
    /// The Part 3 table scene as far as the holo map needs it: the map and its area manager, the
    /// player marker, the robot host, the view, text, cursor and flow managers. The area prefabs
    /// that the world data in Data/HoloMapWorlds names are built here as the engine's assets.
    /// </summary>
    public abstract class HoloTest : EngineTest
    {
        /// <summary>
        /// RegisterArea registers each area prefab under this prefix followed by the area name.
        /// </summary>
        protected const string AREAS = "Prefabs/Map/HoloMapAreas/";

        protected HoloGameMap Map;
        protected HoloMapAreaManager Areas;
        protected HoloMapPlayerMarker Marker;
        protected Part3GameFlowManager Flow;
        protected P03AnimationController P03;
        protected ViewManager Views;
        protected InteractionCursor Cursor;
        protected TextDisplayer Text;
        protected GameObject FaceObjects;
        protected HoloFastTravelMap FastTravel;

        /// <summary>
        /// This counter is shared by every node that MakeNode creates for this instance. For
        /// example, the constructor's three areas take ids 1–3 (StartingArea_2_0: east, south,
        /// west), 4 (StartingArea_2_1: north) and 5 (NorthNeutralPath_1_1: east). A test that
        /// registers an area again continues from 6. The bloodstain's fixed id of 900 is set
        /// separately.
        /// </summary>
        private int nextNodeId = 1;

        protected HoloTest()
        {
            // Part3Intro is marked as not completed before anything is registered or built.
            StoryEventsData.SetEventCompleted(StoryEvent.Part3Intro, false, false);
            RegisterAreaPrefabs();
            EngineHost.Build(() =>
            {
                GameObject stain = new GameObject("HoloMapBloodstain");
                stain.AddComponent<BoxCollider>();
                stain.AddComponent<Animator>();
                HoloMapBloodstainInteractable node = stain.AddComponent<HoloMapBloodstainInteractable>();
                node.nodeId = 900;
                // The bloodstain is given an empty renderer list rather than leaving the field
                // unset.
                Set(node, "nodeRenderers", new List<Renderer>());
                Resources.Register("Prefabs/Map/HoloMapInteractables/HoloMapBloodstain", stain);
            });
        }

        /// <summary>
        /// Area prefabs of the worlds in the data, with direction nodes N, E, S, W. A test may
        /// register another prefab under one of these names before it loads the scene.
        /// </summary>
        private void RegisterAreaPrefabs()
        {
            // Each call adds one prefab with its direction nodes and takes node ids in call order.
            RegisterArea("StartingArea_2_0", false, true, true, true);
            RegisterArea("StartingArea_2_1", true, false, false, false);
            RegisterArea("NorthNeutralPath_1_1", false, true, false, false, waypoint: true);
        }

        /// <summary>
        /// Loads the Part 3 scene with its map objects, as the engine does, and runs frames until the
        /// map is unrolled at the saved position.
        /// </summary>
        protected void LoadPart3Scene(Action extra = null, bool waitForMap = true)
        {
            // The world data is loaded before the scene builder is registered and the scene is
            // loaded.
            ScriptableObjectLoader<HoloMapWorldData>.LoadData();
            SceneManager.RegisterSceneBuilder("Part3_Cabin", () =>
            {
                // BuildScene runs before the extra action, so the extra action can already use
                // Views, Cursor, Text, P03 and FaceObjects.
                BuildScene();
                extra?.Invoke();
            });
            SceneManager.LoadScene("Part3_Cabin");
            if (waitForMap)
            {
                // Engine errors are checked before the unrolled assertion, so an error during the
                // load is reported instead of a bare timeout. One more second of frames then lets
                // the map settle. With waitForMap set to false the method returns right after
                // LoadScene, and the caller must run frames itself.
                bool unrolled = EngineHost.RunUntil(() => Map.FullyUnrolled && !Areas.MovingAreas, 2000);
                AssertNoEngineErrors();
                Xunit.Assert.True(unrolled, "map unrolled");
                EngineHost.RunSeconds(1f);
            }
        }

        private void BuildScene()
        {
            // The camera is made first, with the MainCamera tag that Unity's Camera.main looks up,
            // because the view manager and the cursor both take it.
            GameObject cameraObj = new GameObject("Main Camera") { tag = "MainCamera" };
            Camera camera = cameraObj.AddComponent<Camera>();

            GameObject viewObj = new GameObject("ViewManager");
            Views = viewObj.AddComponent<ViewManager>();
            ViewController controller = viewObj.AddComponent<ViewController>();
            Set(Views, "controller", controller);
            Set(Views, "cameraParent", cameraObj.transform);
            Set(Views, "pixelCamera", camera);
            CameraEffects effects = cameraObj.AddComponent<CameraEffects>();
            // The camera effects get their fade animator and their fog and underwater objects as
            // children of the camera.
            Set(effects, "fadeAnim", Child(cameraObj, "Fade").AddComponent<Animator>());
            Set(effects, "fog", Child(cameraObj, "Fog"));
            Set(effects, "underwaterEffect", Child(cameraObj, "Underwater"));

            new GameObject("GamepadInputHandler").AddComponent<GamepadInputHandler>();
            Cursor = BuildCursor(camera);
            Text = BuildTextDisplayer();
            // BuildP03 also sets FaceObjects, which subclasses use after the scene is built.
            P03 = BuildP03();

            GameObject flowObj = new GameObject("GameFlowManager");
            Flow = flowObj.AddComponent<Part3GameFlowManager>();
            new GameObject("MapNodeManager").AddComponent<MapNodeManager>();
            new GameObject("ItemsManager").AddComponent<ItemsManager>();
            Set(new GameObject("TableRuleBook").AddComponent<TableRuleBook>(), "anim", new GameObject("anim").AddComponent<Animator>());
            BuildRuleBook();
            BuildCameraRig();
            BuildUI();
            BuildFactory();
            BuildMap();
            // The handcuff arm's Arm child is wired as its armObject and animator and starts
            // inactive.
            GameObject cuff = new GameObject("HandcuffArm");
            HandcuffArmAnimationController cuffArm = cuff.AddComponent<HandcuffArmAnimationController>();
            GameObject arm = Child(cuff, "Arm");
            Set(cuffArm, "armObject", arm);
            Set(cuffArm, "anim", arm.AddComponent<Animator>());
            arm.SetActive(false);
        }

        private InteractionCursor BuildCursor(Camera camera)
        {
            GameObject obj = new GameObject("InteractionCursor");
            InteractionCursor cursor = obj.AddComponent<InteractionCursor>();
            Set(cursor, "rayCamera", camera);
            GameObject alt = Child(obj, "AltInput");
            Set(cursor, "altInputParent", alt);
            Set(cursor, "altInputCursor", Child(alt, "AltCursor").AddComponent<SpriteRenderer>());
            Set(cursor, "altInputTrailEffect", Child(alt, "AltTrail").AddComponent<CursorTrailEffect>());
            Set(cursor, "altInputHint", Child(alt, "AltHint").AddComponent<SpriteRenderer>());
            Set(cursor, "altInputHintTrailEffect", Child(alt, "AltHintTrail").AddComponent<CursorTrailEffect>());
            Set(cursor, "mainCursor", Child(obj, "Cursor").AddComponent<SpriteRenderer>());
            Set(cursor, "trailEffect", Child(obj, "Trail").AddComponent<CursorTrailEffect>());
            // The up and down lists get exactly one new sprite per CursorType value, in enum
            // order, so both lists are as long as the enum.
            List<Sprite> up = new List<Sprite>();
            List<Sprite> down = new List<Sprite>();
            foreach (CursorType type in Enum.GetValues(typeof(CursorType)))
            {
                up.Add(new Sprite());
                down.Add(new Sprite());
            }
            Set(cursor, "cursorTextures", up);
            Set(cursor, "cursorDownTextures", down);
            return cursor;
        }

        private TextDisplayer BuildTextDisplayer()
        {
            GameObject obj = new GameObject("TextDisplayer");
            TextDisplayer text = obj.AddComponent<TextDisplayer>();
            Set(text, "textMesh", Child(obj, "Text").AddComponent<Text>());
            Set(text, "textAnimation", Child(obj, "TextAnimation").AddComponent<I2.TextAnimation.TextAnimation>());
            GameObject triangleParent = Child(obj, "TriangleParent");
            Set(text, "triangleAnim", Child(triangleParent, "Triangle").AddComponent<Animator>());
            Set(text, "triangleImage", Child(triangleParent, "TriangleImage").AddComponent<Image>());
            Set(text, "textShadow", Child(obj, "Shadow").AddComponent<Image>());
            // SpeakerTextStyle is a non-public nested type, so it is looked up by name and created
            // with Activator, where the true argument allows a non-public constructor. Its list
            // type is built with MakeGenericType because the type cannot be named in code here.
            Type styleType = typeof(TextDisplayer).GetNestedType("SpeakerTextStyle", System.Reflection.BindingFlags.NonPublic);
            Set(text, "defaultStyle", Activator.CreateInstance(styleType, true));
            Set(text, "alternateSpeakerStyles", Activator.CreateInstance(typeof(List<>).MakeGenericType(styleType)));
            return text;
        }

        private P03AnimationController BuildP03()
        {
            GameObject obj = new GameObject("P03");
            P03AnimationController p03 = obj.AddComponent<P03AnimationController>();
            GameObject head = Child(obj, "Head");
            Set(p03, "headAnim", head.AddComponent<Animator>());
            Set(p03, "bodyParent", Child(obj, "Body").transform);
            Set(p03, "bodyMaterial", new Material());
            Set(p03, "antenna", Child(head, "Antenna"));
            Set(p03, "headMushrooms", Child(head, "Mushrooms"));
            Set(p03, "faceAudioSource", head.AddComponent<AudioSource>());
            Set(p03, "projectorLightRenderer", Child(head, "ProjectorLight").AddComponent<MeshRenderer>());
            Set(p03, "armAnim", Child(obj, "Arm").AddComponent<Animator>());
            Set(p03, "heldObjectParent", Child(obj, "HeldObject").transform);
            Set(p03, "inputCableEnd", Child(obj, "CableEnd").transform);
            Set(p03, "chestParent", Child(obj, "Chest").transform);
            Set(p03, "sparksParent", Child(obj, "Sparks"));
            Set(p03, "sparksLight", Child(obj, "SparksLight").AddComponent<Light>());
            // FaceObjects is kept in a field so a subclass can add to P03's face, as the battle
            // table does with its face collider.
            FaceObjects = Child(head, "Faces");
            P03FaceRenderer faceRenderer = FaceObjects.AddComponent<P03FaceRenderer>();
            FaceObjects.AddComponent<OLDTVScreen>();
            List<GameObject> faces = new List<GameObject>();
            // The faces are made for every Face value below NUM_FACES in enum order, so
            // faceObjects[i] is the face whose value is i, and each child is named after its face.
            for (int i = 0; i < (int)P03AnimationController.Face.NUM_FACES; i++)
            {
                P03AnimationController.Face face = (P03AnimationController.Face)i;
                GameObject faceObj = Child(FaceObjects, face.ToString());
                faceObj.AddComponent<SpriteRenderer>();
                BuildFace(face, faceObj);
                faces.Add(faceObj);
            }
            Set(faceRenderer, "faceObjects", faces);
            // The static mask is a sibling of the faces under Faces and is not part of the
            // faceObjects list.
            GameObject staticMask = Child(FaceObjects, "Static");
            staticMask.AddComponent<SpriteRenderer>();
            Set(faceRenderer, "staticMask", staticMask);
            Set(p03, "faceRenderer", faceRenderer);
            return p03;
        }

        /// <summary>
        /// The parts of the faces that show more than a picture: the "$" counter, the card and
        /// mod previews, the gem and the sigil icon.
        /// </summary>
        private static void BuildFace(P03AnimationController.Face face, GameObject faceObj)
        {
            // Faces not listed in this switch keep only the SpriteRenderer that BuildP03 added.
            switch (face)
            {
            case P03AnimationController.Face.Currency:
                Set(faceObj.AddComponent<P03CurrencyFace>(), "text", Child(faceObj, "Amount").AddComponent<TMPro.TextMeshPro>());
                break;
            case P03AnimationController.Face.AbilityIcon:
                Set(faceObj.AddComponent<P03AbilityFace>(), "abilityRenderer", Child(faceObj, "Icon").AddComponent<MeshRenderer>());
                break;
            case P03AnimationController.Face.AddMod:
            case P03AnimationController.Face.GemifyDetails:
            // AddBeastMod shares the add-mod setup and also gets a P03AddBeastModFace with its own
            // beast portrait.
            case P03AnimationController.Face.AddBeastMod:
                P03AddModFace addMod = faceObj.AddComponent<P03AddModFace>();
                Set(addMod, "abilityRenderer", Child(faceObj, "Icon").AddComponent<MeshRenderer>());
                Set(addMod, "cardDisplayer", BuildFaceCard(faceObj));
                if (face == P03AnimationController.Face.AddBeastMod)
                {
                    Set(faceObj.AddComponent<P03AddBeastModFace>(), "beastPortrait", Child(faceObj, "BeastPortrait").AddComponent<SpriteRenderer>());
                }
                break;
            case P03AnimationController.Face.BeastCard:
                P03BeastCardFace beast = faceObj.AddComponent<P03BeastCardFace>();
                Set(beast, "cardDisplayer", BuildFaceCard(faceObj));
                Set(beast, "leftDecal", Child(faceObj, "LeftDecal").AddComponent<SpriteRenderer>());
                Set(beast, "rightDecal", Child(faceObj, "RightDecal").AddComponent<SpriteRenderer>());
                break;
            case P03AnimationController.Face.GemIcon:
                P03GemFace gem = faceObj.AddComponent<P03GemFace>();
                Set(gem, "gemRenderer", Child(faceObj, "Gem").AddComponent<MeshRenderer>());
                // The gem face gets three materials, named Green, Orange and Blue, in that order.
                Set(gem, "gemMats", new List<Material> { new Material { name = "Green" }, new Material { name = "Orange" }, new Material { name = "Blue" } });
                break;
            }
        }

        protected static P03FaceCardDisplayer BuildFaceCard(GameObject faceObj)
        {
            GameObject cardObj = Child(faceObj, "Card");
            P03FaceCardDisplayer card = cardObj.AddComponent<P03FaceCardDisplayer>();
            // Attack, health and each energy bar carry a BlinkColor next to their renderer or
            // text.
            TMPro.TextMeshPro attack = Child(cardObj, "Attack").AddComponent<TMPro.TextMeshPro>();
            attack.gameObject.AddComponent<BlinkColor>();
            TMPro.TextMeshPro health = Child(cardObj, "Health").AddComponent<TMPro.TextMeshPro>();
            health.gameObject.AddComponent<BlinkColor>();
            Set(card, "attackText", attack);
            Set(card, "healthText", health);
            Set(card, "portraitRenderer", Child(cardObj, "Portrait").AddComponent<SpriteRenderer>());
            GameObject iconsObj = Child(cardObj, "Icons");
            CardAbilityIcons icons = iconsObj.AddComponent<CardAbilityIcons>();
            // The card gets a single extra icon, ModIcon, with its own MeshRenderer, and no
            // default icon groups.
            AbilityIconInteractable extra = Child(iconsObj, "ModIcon").AddComponent<AbilityIconInteractable>();
            extra.gameObject.AddComponent<MeshRenderer>();
            Set(icons, "defaultIconGroups", new List<GameObject>());
            Set(icons, "extraIcons", new List<AbilityIconInteractable> { extra });
            Set(card, "abilityIcons", icons);
            List<SpriteRenderer> bars = new List<SpriteRenderer>();
            // Six energy bars are made, named Energy0 to Energy5, in index order.
            for (int i = 0; i < 6; i++)
            {
                SpriteRenderer bar = Child(cardObj, "Energy" + i).AddComponent<SpriteRenderer>();
                bar.gameObject.AddComponent<BlinkColor>();
                bars.Add(bar);
            }
            Set(card, "energyBars", bars);
            return card;
        }

        private void BuildRuleBook()
        {
            GameObject obj = new GameObject("RuleBookController");
            RuleBookController book = obj.AddComponent<RuleBookController>();
            Set(book, "rigParent", Child(obj, "Rig"));
            Set(book, "bookAnim", Child(obj, "Book").AddComponent<Animator>());
            RuleBookInfo info = ScriptableObject.CreateInstance<RuleBookInfo>();
            // The rule book gets an empty page range list rather than none.
            info.pageRanges = new List<PageRangeInfo>();
            Set(book, "bookInfo", info);
        }

        private void BuildUI()
        {
            GameObject obj = new GameObject("UIManager");
            UIManager ui = obj.AddComponent<UIManager>();
            Set(ui, "noiseEffect", obj.AddComponent<UnityStandardAssets.ImageEffects.NoiseAndGrain>());
            Set(ui, "tvScreenEffect", obj.AddComponent<OLDTVScreen>());
            Set(ui, "uiCanvas", Child(obj, "Canvas").AddComponent<Canvas>());
            GameObject layer = Child(obj, "Effects");
            layer.AddComponent<ScreenEffectsLayer>();
            // The mask and colour renderers are added to the Effects layer object itself, not to
            // the Eyelids and Color children that hold the effects.
            Set(Child(layer, "Eyelids").AddComponent<EyelidMaskEffect>(), "maskRenderer", layer.AddComponent<MeshRenderer>());
            Set(Child(layer, "Color").AddComponent<ScreenColorEffect>(), "colorRenderer", layer.AddComponent<SpriteRenderer>());
        }

        /// <summary>
        /// Presses and releases the select key, which moves a dialogue on to its next line.
        /// </summary>
        protected static void AdvanceDialogue()
        {
            // The half-second waits on each side of the key tap give the dialogue time to show its
            // line and then to react to the key.
            EngineHost.RunSeconds(0.5f);
            Input.TapKey(KeyCode.Return);
            EngineHost.RunSeconds(0.5f);
        }

        private void BuildCameraRig()
        {
            GameObject obj = new GameObject("VideoCameraRig");
            VideoCameraRig rig = obj.AddComponent<VideoCameraRig>();
            Set(rig, "mainAnim", obj.AddComponent<Animator>());
            GameObject voObj = Child(obj, "VoiceOver");
            VoiceOverPlayer vo = voObj.AddComponent<VoiceOverPlayer>();
            Set(vo, "subtitlesParent", Child(voObj, "Subtitles"));
            Set(vo, "subtitlesText", Child(voObj, "SubtitlesText").AddComponent<TMPro.TextMeshProUGUI>());
            Set(rig, "voiceOverPlayer", vo);
            // Each of these six objects is a child named after the field it fills.
            foreach (string parent in new[] { "recordingParent", "footagePlayerParent", "logoScreenParent", "batteryChargedScreenParent", "newMemoryCardScreenParent", "batteryUI" })
            {
                Set(rig, parent, Child(obj, parent));
            }
            VideoFootageMenu footage = Child(obj, "FootageMenu").AddComponent<VideoFootageMenu>();
            List<VideoFootageMenu.FootageBatch> batches = new List<VideoFootageMenu.FootageBatch>();
            // The footage menu gets three batches, each with an empty clip list.
            for (int i = 0; i < 3; i++)
            {
                batches.Add(new VideoFootageMenu.FootageBatch { clipsData = new List<VideoClipData>() });
            }
            Set(footage, "clipsBatches", batches);
            Set(footage, "footageButtons", new List<VideoFootageButton>());
            Set(footage, "exitPrompt", Child(footage.gameObject, "ExitPrompt"));
            Set(rig, "footageMenu", footage);
            Set(rig, "chapterSelectMenu", Child(obj, "ChapterSelect").AddComponent<ChapterSelectMenu>());
        }

        private void BuildFactory()
        {
            GameObject obj = new GameObject("FactoryManager");
            FactoryManager factory = obj.AddComponent<FactoryManager>();
            Set(factory, "handLight", Child(obj, "HandLight").AddComponent<Light>());
            Set(factory, "hangingLight", Child(obj, "HangingLight").AddComponent<Light>());
            Set(factory, "hangingCardsLight", Child(obj, "HangingCardsLight").AddComponent<Light>());
            Set(factory, "objectTransitions", new List<ExplorableAreaManager.CabinObjectTransition>());
            Set(factory, "overheadLights", new List<Light> { Child(obj, "Overhead").AddComponent<Light>() });
            GameObject scanner = Child(obj, "Scanner");
            Set(factory, "scanner", scanner.AddComponent<ScannerChamber>());
            // The scanner's light sits on the same object as its ScannerChamber, which is read
            // back with GetComponent.
            Set(scanner.GetComponent<ScannerChamber>(), "scannerLight", scanner.AddComponent<Light>());
        }

        private void BuildMap()
        {
            GameObject obj = new GameObject("HoloGameMap");
            Map = obj.AddComponent<HoloGameMap>();
            Set(Map, "mapAnim", obj.AddComponent<Animator>());
            GameObject dynamic = Child(obj, "DynamicElements");
            Set(Map, "dynamicElementsParent", dynamic.transform);
            // The area manager sits under DynamicElements next to the grid, the fast travel map
            // and the player marker.
            Areas = Child(dynamic, "HoloMapAreaManager").AddComponent<HoloMapAreaManager>();

            GameObject screenObj = Child(obj, "ScreenCamera");
            HoloMapScreenCamera screen = screenObj.AddComponent<HoloMapScreenCamera>();
            GameObject battleText = Child(screenObj, "BattleText");
            // The battle text, the full-screen interactable and the fast travel map all start
            // inactive.
            battleText.SetActive(false);
            Set(screen, "battleTextObject", battleText);
            Set(screen, "tvEffect", screenObj.AddComponent<OLDTVScreen>());
            Set(Map, "screenCamera", screen);

            GameObject fullScreen = Child(obj, "FullScreenInteractable");
            fullScreen.AddComponent<BoxCollider>();
            Set(Map, "fullScreenInteractable", fullScreen.AddComponent<GenericMainInputInteractable>());
            fullScreen.SetActive(false);
            Set(Map, "screenGlow", Child(obj, "ScreenGlow"));
            Set(Map, "screenGlowPlanes", new List<Renderer> { Child(obj, "GlowPlane").AddComponent<MeshRenderer>() });
            Set(Map, "screenBoxRenderer", Child(obj, "ScreenBox").AddComponent<MeshRenderer>());
            Set(Map, "holoDustParticles", Child(obj, "HoloDust").AddComponent<ParticleSystem>());
            Set(Map, "gridLayerRenderer", Child(dynamic, "Grid").AddComponent<MeshRenderer>());
            GameObject fastTravel = Child(dynamic, "FastTravelMap");
            FastTravel = fastTravel.AddComponent<HoloFastTravelMap>();
            Set(FastTravel, "nodes", new List<FastTravelNode>());
            Set(Map, "fastTravelMap", FastTravel);
            fastTravel.SetActive(false);

            GameObject markerObj = Child(dynamic, "PlayerMarker");
            Marker = markerObj.AddComponent<HoloMapPlayerMarker>();
            Set(Marker, "anim", Child(markerObj, "Anim").AddComponent<Animator>());
            Set(Marker, "renderers", new List<Renderer> { Child(markerObj, "Body").AddComponent<MeshRenderer>() });
            GameObject iconsObj = Child(markerObj, "BountyIcons");
            HoloBountyIcons icons = iconsObj.AddComponent<HoloBountyIcons>();
            Set(icons, "playerMarkerRenderer", Child(markerObj, "MarkerRenderer").AddComponent<MeshRenderer>());
            // The bounty icons get three tier objects, in the order Tier1, Tier2, Tier3.
            Set(icons, "bountyTierObjects", new[] { Child(iconsObj, "Tier1"), Child(iconsObj, "Tier2"), Child(iconsObj, "Tier3") });
            Set(Marker, "bountyIcons", icons);
        }

        /// <summary>
        /// An area prefab with direction nodes in the listed directions (N, E, S, W), a scenery
        /// child and a screen background; optionally a waypoint station.
        /// </summary>
        protected GameObject RegisterArea(string name, bool north, bool east, bool south, bool west, bool waypoint = false, Action<GameObject, HoloMapArea> setup = null)
        {
            GameObject area = null;
            EngineHost.Build(() =>
            {
                area = new GameObject(name);
                HoloMapArea holoArea = area.AddComponent<HoloMapArea>();
                Child(area, "Scenery");
                // The loop index is the LookDirection value, so the node list is always four
                // entries long, in N, E, S, W order. Each missing direction holds null, and each
                // node is placed at CustomMath.DirectionToVector of its direction.
                bool[] directions = { north, east, south, west };
                List<MoveHoloMapAreaNode> nodes = new List<MoveHoloMapAreaNode>();
                for (int i = 0; i < 4; i++)
                {
                    nodes.Add(directions[i] ? MakeNode<MoveHoloMapAreaNode>(area, ((LookDirection)i).ToString(), CustomMath.DirectionToVector((LookDirection)i)) : null);
                }
                Set(holoArea, "moveAreaNodes", nodes);
                // The screen prefab is registered under HoloMapScreens with the area's name and is
                // also set on the area as its screenPrefab.
                GameObject screen = new GameObject(name + "_Screen");
                Resources.Register("Prefabs/Map/HoloMapScreens/" + name, screen);
                Set(holoArea, "screenPrefab", screen);
                Set(holoArea, "mainColor", new Color(0f, 1f, 0f));
                Set(holoArea, "lightColor", Color.white);
                if (waypoint)
                {
                    GameObject station = Child(area, "Waypoint");
                    Set(holoArea, "waypointStation", station.AddComponent<Animator>());
                    GameObject particles = Child(station, "Particles");
                    particles.AddComponent<ParticleSystem>();
                    particles.SetActive(false);
                }
                // The setup action runs after all defaults are set and before registration, so it
                // can overwrite any of them, such as a node's type. The registered prefab is the
                // finished one, and a later call with the same name registers after the earlier
                // one.
                setup?.Invoke(area, holoArea);
                Resources.Register(AREAS + name, area);
            });
            return area;
        }

        /// <summary>
        /// A holo map node under a parent, with its collider, animator and one renderer, at a flat
        /// offset (x, z) from the parent.
        /// </summary>
        protected T MakeNode<T>(GameObject parent, string name, Vector2 offset, HoloMapNode.NodeDataType type = HoloMapNode.NodeDataType.MoveArea) where T : HoloMapNode
        {
            GameObject obj = Child(parent, name);
            // The offset's y value becomes the local z position, and the node sits at height 0
            // relative to its parent.
            obj.transform.localPosition = new Vector3(offset.x, 0f, offset.y);
            obj.AddComponent<BoxCollider>();
            obj.AddComponent<Animator>();
            T node = obj.AddComponent<T>();
            // Each node takes the next id from the shared counter and then advances it.
            node.nodeId = nextNodeId++;
            Set(node, "nodeType", type);
            Set(node, "nodeRenderers", new List<Renderer> { Child(obj, "Renderer").AddComponent<MeshRenderer>() });
            return node;
        }

        protected static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            // Passing false to SetParent keeps the new child's local position at the parent's
            // origin.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Clicks an interactable with the mouse through the interaction cursor: pointer over its
        /// collider, button down for a frame, then up.
        /// </summary>
        protected void Click(Component target)
        {
            // The target must carry a Collider. The hover frame runs before the button goes down,
            // the button is held for two frames and then released for two more, and clearing the
            // pointer hit afterwards stops later frames from still pointing at the target.
            Physics.PointerHit = target.GetComponent<Collider>();
            EngineHost.RunFrame();
            Input.SetKey(KeyCode.Mouse0, true);
            EngineHost.RunFrames(2);
            Input.SetKey(KeyCode.Mouse0, false);
            EngineHost.RunFrames(2);
            Physics.PointerHit = null;
        }

        /// <summary>
        /// Wires a map interactable's event to a method, as the scene does.
        /// </summary>
        protected static void Wire(HoloMapGenericInteractable node, UnityEngine.Events.UnityAction action)
        {
            // The node's onInteracted event is fetched by name and the action is added as a
            // listener.
            Get<UnityEngine.Events.UnityEvent>(node, "onInteracted").AddListener(action);
        }

        /// <summary>
        /// The first component of a type in the current area (active or not).
        /// </summary>
        protected T InArea<T>() where T : Component
        {
            // Passing true to GetComponentInChildren includes inactive children in the search.
            return Areas.CurrentArea.GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// The direction node of the current area in a direction.
        /// </summary>
        protected MoveHoloMapAreaNode DirectionNode(LookDirection direction)
        {
            return Areas.CurrentArea.GetMoveNode(direction);
        }
    }
}
