/*
 * Builds the Part 3 table scene and the objects its bosses need for tests. Build marks every
 * mechanic as learned and builds "Part3_Cabin"; inside the scene callback it adds the UI, the
 * room, the damage race meter, the photographer and the canvas boss parts, in that order, and then
 * runs the optional extra step. BuildRoom must run before BuildPhotographer, because it sets
 * CameraFx, which BuildPhotographer reads. Many objects are registered as prefabs under resource
 * paths, so game code that loads those paths gets these objects. The public fields keep the built
 * pieces within reach of the tests.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using Tests.Battle;
using UnityEngine;
using static Tests.Battle.BattleScene;

namespace Tests.Bosses
{
    /// <summary>
    /// The Part 3 battle table (Tests.Battle.BattleScene in "Part3_Cabin") as the factory holds
    /// it for the special battles: the factory room with its hanging lights, the holo map area
    /// manager, the damage race meter, the countdown face text, and the table scenery prefabs.
    /// </summary>
    public class Part3Table
    {
        public BattleScene Scene;
        public FactoryManager Factory;
        public DamageRaceGenerator DamageRace;
        /// <summary>
        /// The twelve cell blocker renderers of the damage race meter, filled in BuildDamageRace.
        /// </summary>
        public List<SpriteRenderer> RaceCells = new List<SpriteRenderer>();
        public TextMeshPro Countdown;
        public CameraEffects CameraFx;
        /// <summary>
        /// The canvas boss's six arrow buttons, keyed by the screen field each one fills.
        /// </summary>
        public Dictionary<string, HighlightedInteractable> Arrows = new Dictionary<string, HighlightedInteractable>();
        public Collider FaceCollider;
        public CompositeRuleDisplayer RuleEditor;
        public RulePaintingManager Paintings;

        /// <summary>
        /// The extra step runs last, inside the scene build, so it can change any part already
        /// built.
        /// </summary>
        public static Part3Table Build(Action<Part3Table> extra = null)
        {
            Part3Table t = new Part3Table();
            BossTable.LearnAllMechanics();
            t.Scene = BattleScene.BuildScene("Part3_Cabin", s =>
            {
                // Scene is set here because BuildScene has not returned yet, and BuildRoom and
                // BuildCanvas already read Scene.
                t.Scene = s;
                BossTable.BuildUI();
                t.BuildRoom();
                t.BuildDamageRace();
                t.BuildPhotographer();
                t.BuildCanvas();
                extra?.Invoke(t);
            });
            return t;
        }

        private void BuildRoom()
        {
            GameObject factory = Obj("Factory");
            Factory = factory.AddComponent<FactoryManager>();
            BattleScene.SetField(Factory, "handLight", Child<Light>("HandLight", factory.transform));
            Light hangingLight = Child<Light>("HangingLight", factory.transform);
            hangingLight.gameObject.AddComponent<FlickerLight>();
            BattleScene.SetField(Factory, "hangingLight", hangingLight);
            // The hanging light is listed as a cabin object transition that is active on the
            // board, at intensity 4.75.
            Factory.objectTransitions.Add(new ExplorableAreaManager.CabinObjectTransition { obj = hangingLight.gameObject, activeDuringBoard = true, isStatic = true, isLight = true, boardIntensity = 4.75f });
            BattleScene.SetField(Factory, "hangingCardsLight", Child<Light>("HangingCardsLight", factory.transform));
            Obj("HoloMapAreaManager").AddComponent<HoloMapAreaManager>();
            // The table effects manager must already be in the scene; its dust particles are added
            // as a child.
            TableVisualEffectsManager effects = UnityEngine.Object.FindObjectOfType<TableVisualEffectsManager>();
            BattleScene.SetField(effects, "dustParticles", Child<ParticleSystem>("Dust", effects.transform));
            // The starting holo map area gets a green main colour and a white light colour and is
            // registered as a prefab under its area path.
            GameObject area = Obj("StartingArea_2_0");
            HoloMapArea holoArea = area.AddComponent<HoloMapArea>();
            BattleScene.SetField(holoArea, "mainColor", new Color(0f, 1f, 0f));
            BattleScene.SetField(holoArea, "lightColor", Color.white);
            Resources.Register("Prefabs/Map/HoloMapAreas/StartingArea_2_0", EngineHost.MakePrefab(area));

            // An existing CameraEffects is reused; one is made under the camera parent, with a
            // fade animator and fog, only if none exists.
            CameraFx = UnityEngine.Object.FindObjectOfType<CameraEffects>();
            if (CameraFx == null)
            {
                GameObject fx = Obj("CameraEffects", Scene.Views.CameraParent);
                CameraFx = fx.AddComponent<CameraEffects>();
                BattleScene.SetField(CameraFx, "fadeAnim", fx.AddComponent<Animator>());
                BattleScene.SetField(CameraFx, "fog", Obj("Fog", fx.transform));
            }
            // Each scenery id gets an object with an Animation and is registered under the table
            // effects path.
            foreach (string id in BossTable.SCENERY)
            {
                GameObject scenery = Obj(id);
                scenery.AddComponent<Animation>();
                Resources.Register("Prefabs/Environment/TableEffects/" + id, EngineHost.MakePrefab(scenery));
            }

            Transform antenna = Scene.P03.transform.Find("Head/Antenna");
            // The true argument includes inactive children, so a light is added only when the
            // antenna has none at all.
            if (antenna.GetComponentInChildren<Light>(true) == null)
            {
                Child<Light>("AntennaLight", antenna);
            }
            // The countdown face is found by name, "Face_" followed by the face enum's name, and
            // its Number text is kept in Countdown.
            Transform countdownFace = Scene.P03.FaceRenderer.transform.Find("Face_" + P03AnimationController.Face.Countdown);
            Countdown = Child<TextMeshPro>("Number", countdownFace);
        }

        /// <summary>
        /// The photographer's drone (table scenery) and its camera screen UI with its buttons;
        /// the UI canvas, its TV effect and the camera's colour correction it switches on.
        /// </summary>
        private void BuildPhotographer()
        {
            GameObject drone = Obj("PhotographerDrone");
            drone.AddComponent<PhotographerDrone>();
            Resources.Register("Prefabs/Environment/TableEffects/PhotographerDrone", EngineHost.MakePrefab(drone));

            GameObject ui = Obj("PhotographerDroneUI");
            PhotographerUI photographerUI = ui.AddComponent<PhotographerUI>();
            // Each button gets a collider and an interactable, which go into the UI field of the
            // same name; the object names also let the photographer tests find a button with Find.
            foreach (string button in new[] { "boardButton", "scalesButton", "itemsButton", "restoreButton", "closeButton" })
            {
                GameObject buttonObj = Obj(button, ui.transform);
                buttonObj.AddComponent<BoxCollider>();
                BattleScene.SetField(photographerUI, button, buttonObj.AddComponent<GenericMainInputInteractable>());
            }
            Resources.Register("Prefabs/UI/PhotographerDroneUI", EngineHost.MakePrefab(ui));

            UIManager manager = UnityEngine.Object.FindObjectOfType<UIManager>();
            BattleScene.SetField(manager, "uiCanvas", Child<Canvas>("Canvas", manager.transform));
            BattleScene.SetField(manager, "tvScreenEffect", manager.gameObject.AddComponent<OLDTVScreen>());
            // A Camera is added only if the effects object lacks one.
            if (CameraFx.GetComponent<Camera>() == null)
            {
                CameraFx.gameObject.AddComponent<Camera>();
            }
            // A post-processing volume fills the effects' colour correction field.
            BattleScene.SetField(CameraFx, "colorCorrectionVolume", CameraFx.gameObject.AddComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>());
        }

        /// <summary>
        /// The canvas boss's parts: the six arrow buttons beside the face screen, the blank
        /// canvas face (eyes, mouth), the rule-making face with its painting, the painting manager
        /// with its three orbit places and render camera, and the painting prefab.
        /// </summary>
        private void BuildCanvas()
        {
            P03ScreenInteractables screen = Scene.P03.GetComponent<P03ScreenInteractables>();
            // The face collider is taken from the screen component that is already built.
            FaceCollider = Get<Collider>(screen, "faceCollider");
            foreach (string arrow in new[] { "leftArrowButton", "rightArrowButton", "leftUpperArrowButton", "rightUpperArrowButton", "leftLowerArrowButton", "rightLowerArrowButton" })
            {
                GameObject button = Obj(arrow, Scene.P03.transform);
                button.AddComponent<BoxCollider>();
                HighlightedInteractable interactable = button.AddComponent<HighlightedInteractable>();
                // The arrows start inactive; each is set into the screen's field of the same name
                // and kept in Arrows.
                button.SetActive(false);
                BattleScene.SetField(screen, arrow, interactable);
                Arrows[arrow] = interactable;
            }

            Transform faces = Scene.P03.FaceRenderer.transform;
            Transform blank = faces.Find("Face_" + P03AnimationController.Face.CanvasBlank);
            P03CanvasFace canvasFace = blank.gameObject.AddComponent<P03CanvasFace>();
            BattleScene.SetField(canvasFace, "eyes", Child<SpriteRenderer>("Eyes", blank));
            BattleScene.SetField(canvasFace, "blinkAnim", Child<AnimatingSprite>("Blink", blank));
            BattleScene.SetField(canvasFace, "mouth", Child<SpriteRenderer>("Mouth", blank));
            // Each sprite list gets two blank sprites, so the canvas face can pick among entries.
            BattleScene.SetField(canvasFace, "eyeOpenSprites", new List<Sprite> { new Sprite(), new Sprite() });
            BattleScene.SetField(canvasFace, "eyeClosedSprites", new List<Sprite> { new Sprite(), new Sprite() });
            BattleScene.SetField(canvasFace, "mouthSprites", new List<Sprite> { new Sprite(), new Sprite() });

            // The CreateRule face gets a full rule displayer, which is kept as RuleEditor.
            RuleEditor = MakeRuleDisplayer(faces.Find("Face_" + P03AnimationController.Face.CreateRule));

            GameObject managerObj = Obj("RulePaintingManager");
            Paintings = managerObj.AddComponent<RulePaintingManager>();
            Transform orbit = Obj("Orbit", managerObj.transform).transform;
            BattleScene.SetField(Paintings, "orbitParent", orbit);
            // Three placement markers under the orbit parent give the painting manager three
            // places for its paintings.
            BattleScene.SetField(Paintings, "placementMarkers", new List<Transform> { Obj("Place0", orbit).transform, Obj("Place1", orbit).transform, Obj("Place2", orbit).transform });
            GameObject renderCamera = Obj("PaintingCamera", managerObj.transform);
            Child<Camera>("Camera", renderCamera.transform);
            // A second rule displayer sits under the render camera; it is built the same way but
            // is not kept in a field.
            MakeRuleDisplayer(Obj("Displayer", renderCamera.transform).transform);
            GameObject cancel = Obj("CancelX", renderCamera.transform);
            cancel.SetActive(false);
            // The render camera object, with its cancel mark, starts inactive.
            renderCamera.SetActive(false);
            BattleScene.SetField(Paintings, "renderCameraObject", renderCamera);
            // A 64 by 64 render texture with no depth buffer serves as the base texture for the
            // paintings.
            BattleScene.SetField(Paintings, "baseRenderTexture", new RenderTexture(64, 64, 0));

            GameObject painting = Obj("RulesPainting");
            painting.AddComponent<BoxCollider>();
            BattleScene.SetField(painting.AddComponent<RulePainting>(), "paintingRenderer", painting.AddComponent<MeshRenderer>());
            Resources.Register("Prefabs/Environment/TableEffects/RulesPainting", EngineHost.MakePrefab(painting));
        }

        private static CompositeRuleDisplayer MakeRuleDisplayer(Transform parent)
        {
            // The displayer is added to the parent's own object; its five texts are children named
            // after the fields they fill.
            CompositeRuleDisplayer displayer = parent.gameObject.AddComponent<CompositeRuleDisplayer>();
            foreach (string text in new[] { "triggerPrefixText", "triggerText", "triggerShadowText", "effectText", "effectShadowText" })
            {
                BattleScene.SetField(displayer, text, Child<TextMeshPro>(text, parent));
            }
            // The top and bottom colour lists hold one sprite each.
            BattleScene.SetField(displayer, "topHalfColoredSprites", new List<SpriteRenderer> { Child<SpriteRenderer>("Top", parent) });
            BattleScene.SetField(displayer, "bottomHalfColoredSprites", new List<SpriteRenderer> { Child<SpriteRenderer>("Bottom", parent) });
            BattleScene.SetField(displayer, "painting", Obj("Painting", parent).transform);
            return displayer;
        }

        private void BuildDamageRace()
        {
            GameObject meter = Obj("DamageRaceGenerator");
            DamageRace = meter.AddComponent<DamageRaceGenerator>();
            GameObject model = Obj("Model", meter.transform);
            // The model starts inactive, and its animator drives the meter.
            model.SetActive(false);
            BattleScene.SetField(DamageRace, "anim", model.AddComponent<Animator>());
            BattleScene.SetField(DamageRace, "alarmAudioSource", meter.AddComponent<AudioSource>());
            BattleScene.SetField(DamageRace, "dropWeightMarker", Obj("DropMarker", meter.transform).transform);
            // Twelve cell blockers are made under the model, numbered CellBlocker0 to
            // CellBlocker11, and the same list in RaceCells fills the generator's cell field.
            for (int i = 0; i < 12; i++)
            {
                RaceCells.Add(Child<SpriteRenderer>("CellBlocker" + i, model.transform));
            }
            BattleScene.SetField(DamageRace, "cellBlockerSprites", RaceCells);
        }
    }
}
