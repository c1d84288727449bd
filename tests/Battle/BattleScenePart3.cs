/*
 * Assembles the Part 3 table from bare GameObjects and hands each game component its references
 * through SetField instead of loading them from scene assets. BuildPart3Prefabs registers two
 * objects under resource paths. MakeDiskCard returns a new card hierarchy on each call. BuildP03
 * and BuildResourceDrone keep their controllers in the public P03 and Drone fields so tests can
 * reach them. MakePart3Scales adds the scales component to an object the caller supplies and
 * returns it.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;

namespace Tests.Battle
{
    /// <summary>
    /// The Part 3 table: disk cards, P03 across the table with his face screen, the resource drone
    /// with its energy cells and gems module, the robot scales and the vessel side deck. Build()
    /// makes these instead of the Part 1 pieces when the active scene is a Part 3 scene, e.g.
    /// BattleScene.BuildScene("Part3_Cabin").
    /// </summary>
    public partial class BattleScene
    {
        /// <summary>
        /// Null until BuildP03 runs; tests reach P03's face and animations through it.
        /// </summary>
        public P03AnimationController P03;
        /// <summary>
        /// Null until BuildResourceDrone runs; it holds the energy cells and the gems module.
        /// </summary>
        public ResourceDrone Drone;

        /// <summary>
        /// Registers the holo coin animation and the bolt scale weight under their prefab paths so
        /// they can be found by those path strings.
        /// </summary>
        private void BuildPart3Prefabs()
        {
            GameObject coin = Obj("GainHoloCoinAnim");
            coin.AddComponent<Animator>();
            UnityEngine.Resources.Register("Prefabs/CardBattle/GainHoloCoinAnim", coin);
            GameObject weight = Obj("Weight_Bolt");
            weight.AddComponent<MeshRenderer>();
            weight.AddComponent<BoxCollider>();
            weight.AddComponent<Rigidbody>();
            // The bolt weight's Part3Weight gets two materials, a plain one and a holo one, told
            // apart by their names.
            Part3Weight holo = weight.AddComponent<Part3Weight>();
            SetField(holo, "defaultMat", new Material { name = "Bolt" });
            SetField(holo, "holoMat", new Material { name = "BoltHolo" });
            UnityEngine.Resources.Register("Prefabs/Environment/ScaleWeights/Weight_Bolt", weight);
        }

        /// <summary>
        /// A disk card: the screen stats layer, energy cells, gem squares, cracks, shield, fuse,
        /// latch and the holographic weapon.
        /// </summary>
        private static GameObject MakeDiskCard(string name)
        {
            // The root carries only the collider and PlayableCard; all visuals sit under the
            // "Anim" child, which is shared by the Animator and the animation controller.
            GameObject card = Obj(name);
            card.AddComponent<BoxCollider>();
            card.AddComponent<PlayableCard>();
            GameObject animObj = Obj("Anim", card.transform);
            Animator animator = animObj.AddComponent<Animator>();
            DiskCardAnimationController anim = animObj.AddComponent<DiskCardAnimationController>();
            // The one screen renderer is given to both the animation controller and the stats
            // layer, so both act on the same object.
            MeshRenderer screen = Child<MeshRenderer>("Screen", animObj.transform);
            SetField(anim, "cardRenderer", screen);
            SetField(anim, "anim", animator);
            GameObject layerObj = Obj("StatsLayer", animObj.transform);
            DiskRenderStatsLayer layer = layerObj.AddComponent<DiskRenderStatsLayer>();
            SetField(layer, "frontScreenRenderer", screen);
            SetField(layer, "labelText", Child<TextMeshPro>("Label", layerObj.transform));
            SetField(layer, "labels", new List<GameObject> { Obj("Label0", layerObj.transform), Obj("Label1", layerObj.transform) });
            MeshRenderer cells = Child<MeshRenderer>("EnergyCells", layerObj.transform);
            // Six material slots are set on the energy cells renderer, so any index from 0 to 5
            // into its materials exists.
            cells.materials = new[] { new Material(), new Material(), new Material(), new Material(), new Material(), new Material() };
            SetField(layer, "energyCells", cells);
            // There is a single gem square object, while three separate gem renderers are made
            // below.
            SetField(layer, "gemSquares", new List<GameObject> { Obj("GemSquare", layerObj.transform) });
            List<Renderer> gems = new List<Renderer>();
            // Makes Gem0, Gem1 and Gem2, in list order.
            for (int i = 0; i < 3; i++)
            {
                gems.Add(Child<MeshRenderer>("Gem" + i, layerObj.transform));
            }
            SetField(layer, "gemRenderers", gems);
            SetField(layer, "conduitParent", Obj("Conduit", layerObj.transform));
            SetField(anim, "statsLayer", layer);
            List<GameObject> cracks = new List<GameObject>();
            // Makes three crack objects, each switched off, so a new card starts with no cracks
            // showing.
            for (int i = 0; i < 3; i++)
            {
                GameObject crack = Obj("Crack" + i, animObj.transform);
                crack.SetActive(false);
                cracks.Add(crack);
            }
            SetField(anim, "cracks", cracks);
            Animator weapon = Child<Animator>("Weapon", animObj.transform);
            SetField(anim, "weaponAnim", weapon);
            SetField(anim, "holoPortraitParent", Obj("HoloPortrait", animObj.transform).transform);
            // The shield, lightning and fuse objects also start inactive until card code turns
            // them on.
            GameObject shield = Obj("Shield", animObj.transform);
            shield.SetActive(false);
            SetField(anim, "shieldRenderer", shield.AddComponent<MeshRenderer>());
            GameObject lightning = Obj("Lightning", animObj.transform);
            lightning.SetActive(false);
            SetField(anim, "lightningParent", lightning);
            GameObject fuse = Obj("Fuse", animObj.transform);
            fuse.SetActive(false);
            SetField(anim, "fuseParent", fuse);
            // Empty lists rather than null, so code that walks them finds nothing to change.
            SetField(anim, "renderersToHologram", new List<Renderer>());
            SetField(anim, "disableForHologram", new List<Renderer>());
            return card;
        }

        private void BuildP03()
        {
            // Places P03 at (0, 5, 6), across the table; the head, arm and held-object parent hang
            // under this root.
            GameObject p03Obj = Obj("P03", null, new Vector3(0f, 5f, 6f));
            Animator head = Child<Animator>("Head", p03Obj.transform);
            P03 = p03Obj.AddComponent<P03AnimationController>();
            SetField(P03, "headAnim", head);
            SetField(P03, "bodyParent", p03Obj.transform);
            SetField(P03, "bodyMaterial", new Material());
            SetField(P03, "antenna", Obj("Antenna", head.transform));
            SetField(P03, "headMushrooms", Obj("Mushrooms", head.transform));
            SetField(P03, "faceAudioSource", Child<AudioSource>("FaceAudio", head.transform));
            SetField(P03, "projectorLightRenderer", Child<MeshRenderer>("ProjectorLight", head.transform));
            SetField(P03, "armAnim", Child<Animator>("Arm", p03Obj.transform));
            SetField(P03, "heldObjectParent", Obj("Held", p03Obj.transform).transform);
            // The face renderer lives under the head, with an OLDTVScreen on the same object.
            P03FaceRenderer face = Child<P03FaceRenderer>("Face", head.transform);
            face.gameObject.AddComponent<OLDTVScreen>();
            List<GameObject> faces = new List<GameObject>();
            // Makes one child per Face enum value, named "Face_" plus the value. Enum.GetValues
            // returns them in ascending order of underlying value, which is the order of the
            // faceObjects list.
            foreach (P03AnimationController.Face f in Enum.GetValues(typeof(P03AnimationController.Face)))
            {
                GameObject faceObj = Obj("Face_" + f, face.transform);
                faceObj.AddComponent<SpriteRenderer>();
                // Only the Currency face gets a P03CurrencyFace, with its own "Amount" text child.
                if (f == P03AnimationController.Face.Currency)
                {
                    SetField(faceObj.AddComponent<P03CurrencyFace>(), "text", Child<TextMeshPro>("Amount", faceObj.transform));
                }
                faces.Add(faceObj);
            }
            SetField(face, "faceObjects", faces);
            GameObject staticMask = Obj("Static", face.transform);
            staticMask.AddComponent<SpriteRenderer>();
            SetField(face, "staticMask", staticMask);
            SetField(P03, "faceRenderer", face);
            P03ScreenInteractables screen = p03Obj.AddComponent<P03ScreenInteractables>();
            // The face collider is added turned off, and P03ScreenInteractables on the root
            // receives it.
            BoxCollider faceCollider = face.gameObject.AddComponent<BoxCollider>();
            faceCollider.enabled = false;
            SetField(screen, "faceCollider", faceCollider);
        }

        private void BuildResourceDrone()
        {
            // The drone sits at (4, 0, 1). Its Animator is added first so that GetComponent below
            // returns that same Animator for the "anim" field.
            GameObject droneObj = Obj("ResourceDrone", null, new Vector3(4f, 0f, 1f));
            droneObj.AddComponent<Animator>();
            Drone = droneObj.AddComponent<ResourceDrone>();
            GemsModule gems = Child<GemsModule>("GemsModule", droneObj.transform);
            List<Renderer> gemRenderers = new List<Renderer>();
            for (int i = 0; i < 3; i++)
            {
                gemRenderers.Add(Child<MeshRenderer>("Gem" + i, gems.transform));
            }
            SetField(gems, "gemRenderers", gemRenderers);
            SetField(gems, "defaultMat", new Material());
            SetField(gems, "whiteEmissionMat", new Material());
            // Gem colours: white base, black dark, yellow highlighted, red invalid.
            gems.baseGemColor = Color.white;
            gems.darkGemColor = Color.black;
            gems.highlightedGemColor = new Color(1f, 1f, 0f);
            gems.invalidGemColor = new Color(1f, 0f, 0f);
            List<Animator> cellAnims = new List<Animator>();
            List<Renderer> cellRenderers = new List<Renderer>();
            // Makes one cell per MAX_ENERGY. Each cell's Animator and MeshRenderer land at the
            // same index in their two lists.
            for (int i = 0; i < ResourcesManager.MAX_ENERGY; i++)
            {
                GameObject cell = Obj("Cell" + i, droneObj.transform);
                cellAnims.Add(cell.AddComponent<Animator>());
                cellRenderers.Add(cell.AddComponent<MeshRenderer>());
            }
            SetField(Drone, "gemsModule", gems);
            SetField(Drone, "anim", droneObj.GetComponent<Animator>());
            SetField(Drone, "droneAudioSource", droneObj.AddComponent<AudioSource>());
            SetField(Drone, "cellAnims", cellAnims);
            SetField(Drone, "cellRenderers", cellRenderers);
            // Empty list, so emissive handling has no renderers to change.
            SetField(Drone, "emissiveRenderers", new List<Renderer>());
            SetField(Drone, "baseCellColor", Color.white);
            SetField(Drone, "highlightedCellColor", new Color(0f, 1f, 0f));
            SetField(Drone, "invalidCellColor", new Color(1f, 0f, 0f));
            SetField(Drone, "darkCellColor", Color.black);
        }

        /// <summary>
        /// Adds Part3Scales to the caller's object and returns it as the Scales3D base type.
        /// </summary>
        private static Scales3D MakePart3Scales(GameObject scalesObj)
        {
            Part3Scales scales = scalesObj.AddComponent<Part3Scales>();
            SetField(scales, "screenPointer", Obj("ScreenPointer", scalesObj.transform).transform);
            SetField(scales, "screenRenderer", Child<MeshRenderer>("Screen", scalesObj.transform));
            SetField(scales, "screenLight", Child<Light>("ScreenLight", scalesObj.transform));
            // The danger text starts hidden.
            GameObject danger = Obj("Danger", scalesObj.transform);
            danger.SetActive(false);
            SetField(scales, "dangerText", danger);
            SetField(scales, "screenEffect", scalesObj.AddComponent<OLDTVScreen>());
            SetField(scales, "playerSideParticles", Child<ParticleSystem>("PlayerParticles", scalesObj.transform));
            SetField(scales, "opponentSideParticles", Child<ParticleSystem>("OpponentParticles", scalesObj.transform));
            SetField(scales, "playerSideGlow", Child<SpriteRenderer>("PlayerGlow", scalesObj.transform));
            SetField(scales, "opponentSideGlow", Child<SpriteRenderer>("OpponentGlow", scalesObj.transform));
            return scales;
        }
    }
}
