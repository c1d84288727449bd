/*
 * Builds a Part 1 boss-battle table on top of BattleScene and offers helpers that step a boss
 * battle forward. Build passes one callback to BattleScene.Build. That callback records the scene
 * and registers the prefabs a boss loads through Resources. It then adds UI effects, the host rig,
 * candles, camera effects, the room and the video camera, and runs the caller's extra setup last,
 * so extras see all of it. The static helpers drive the engine frame by frame: RunClickingThrough
 * taps Return until a condition holds, Until turns a timeout into a failure with state details,
 * and RecordTexts logs each new text-box line through ShownText. PassTurnsUntil and DamageOpponent
 * move a battle along without the player placing cards.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using static Tests.Battle.BattleScene;

namespace Tests.Bosses
{
    /// <summary>
    /// The cabin table of a Part 1 run as a boss battle finds it: the battle scene, plus the host
    /// across the table (arms, face, eyes, olive branch), the player's candles, camera effects,
    /// the UI effects layer, and the prefabs a boss loads (skull, masks, table scenery).
    /// </summary>
    public class BossTable
    {
        /// <summary>
        /// Assigned inside the build callback as well as from Build's return, so builders that read
        /// Scene work before BattleScene.Build returns.
        /// </summary>
        public BattleScene Scene;
        public LeshyAnimationController Leshy;
        public CandleHolder Candles;
        /// <summary>
        /// The scene's existing CameraEffects when there is one, otherwise the one
        /// BuildCameraEffects creates.
        /// </summary>
        public CameraEffects CameraFx;
        /// <summary>
        /// Set only when BuildCameraEffects creates a new CameraEffects; stays null when the scene
        /// already had one.
        /// </summary>
        public GameObject Fog;
        /// <summary>
        /// Created inactive by BuildRoom and handed to the table effects manager as its fog plane.
        /// </summary>
        public GameObject FogPlane;

        /// <summary>
        /// Each id becomes a prefab under Prefabs/Environment/TableEffects/ with an Animation and a
        /// child Light.
        /// </summary>
        public static readonly string[] SCENERY = new string[]
        {
            "ForestTableEffects", "WoodcarverTableEffects", "KnivesTableEffects", "CratesTableEffects",
            "LightQuadTableEffect", "MoonTableEffects", "NetworkTableEffects", "PhotographerDrone",
            "PhotographerRingsEffect"
        };

        /// <summary>
        /// Every mechanic learned, so the opponent plays with a queue and no tutorial lines wait.
        /// </summary>
        public static void LearnAllMechanics()
        {
            // Walks every value the enum defines, so no concept is left unlearned.
            foreach (MechanicsConcept concept in Enum.GetValues(typeof(MechanicsConcept)))
            {
                ProgressionData.SetMechanicLearned(concept);
            }
        }

        public static BossTable Build(Action<BossTable> extra = null)
        {
            BossTable t = new BossTable();
            t.Scene = BattleScene.Build(s =>
            {
                // Builders below such as BuildRoom and BuildCameraEffects read Scene.Table and
                // Scene.Views, which would be null without this early assignment.
                t.Scene = s;
                t.BuildPrefabs();
                BuildUI();
                t.BuildLeshy();
                t.BuildCandles();
                t.BuildCameraEffects();
                t.BuildRoom();
                BuildVideoCamera();
                // Runs after all the parts exist; null means no extra setup.
                extra?.Invoke(t);
            });
            return t;
        }

        /// <summary>
        /// Talking cards on the table (Tests.Sigils.TalkingCardTable); the live stats layer gets the
        /// bendable renderer a card's death animation reads. Call inside Build.
        /// </summary>
        public void AddTalkingCards()
        {
            Tests.Sigils.TalkingCardTable.Add(Scene);
            GameObject prefab = Get<GameObject>(Scene.Spawner, "playableCardPrefab");
            RenderLiveStatsLayer layer = prefab.GetComponentInChildren<RenderLiveStatsLayer>(true);
            // Only fills the field when it is empty, so a renderer the prefab already has is kept
            // and a second call adds nothing.
            if (Get<SkinnedMeshRenderer>(layer, "bendableCardRenderer") == null)
            {
                BattleScene.SetField(layer, "bendableCardRenderer", Child<SkinnedMeshRenderer>("CardBase_Bendable", layer.transform));
            }
        }

        /// <summary>
        /// A boss node as the map makes it: boss type and the sequencer id named after it.
        /// </summary>
        public static BossBattleNodeData BossNode(Opponent.Type boss, int difficulty = 0)
        {
            BossBattleNodeData node = new BossBattleNodeData();
            node.bossType = boss;
            // The sequencer id is looked up from the boss type, so the node pairs the boss with
            // its matching sequencer.
            node.specialBattleId = BossBattleSequencer.GetSequencerIdForBoss(boss);
            node.difficulty = difficulty;
            return node;
        }

        /// <summary>
        /// Presses Select each frame until the condition holds, so lines waiting for input go on.
        /// </summary>
        public static bool RunClickingThrough(Func<bool> condition, int maxFrames = 6000)
        {
            // The condition is checked before each frame; Return is tapped on frames 0, 4, 8 and
            // so on, so the default 6000 frames give up to 1500 taps.
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                if (i % 4 == 0)
                {
                    Input.TapKey(KeyCode.Return);
                }
                EngineHost.RunFrame();
            }
            // One last check after the final frame, so a condition that became true on that frame
            // still counts.
            return condition();
        }

        /// <summary>
        /// The line the text box shows now, or "" when it is hidden.
        /// </summary>
        public static string ShownText()
        {
            TextDisplayer text = Singleton<TextDisplayer>.Instance;
            // Returns "" when there is no TextDisplayer or it is not displaying; otherwise it
            // reads the private textMesh UI Text.
            return text != null && text.Displaying ? Get<UnityEngine.UI.Text>(text, "textMesh").text : "";
        }

        /// <summary>
        /// Records each line the text box shows from now on, in order.
        /// </summary>
        public static List<string> RecordTexts()
        {
            // Returned at once and filled later by the coroutine, so the caller holds a list that
            // keeps growing.
            List<string> lines = new List<string>();
            GameObject recorder = null;
            EngineHost.Build(() => recorder = new GameObject("TextRecorder"));
            // Kept across scene loads, so recording goes on if the scene changes.
            UnityEngine.Object.DontDestroyOnLoad(recorder);
            recorder.AddComponent<TextRecorder>().StartCoroutine(Record());
            return lines;

            System.Collections.IEnumerator Record()
            {
                string last = "";
                while (true)
                {
                    string now = ShownText();
                    // Records only changes to a non-empty line: shown values "A", "A", "", "A" add
                    // "A" twice, since the hidden frame resets last.
                    if (now != last && now != "")
                    {
                        lines.Add(now);
                    }
                    last = now;
                    // Loops forever, one check per frame, for as long as the recorder object
                    // lives.
                    yield return null;
                }
            }
        }

        /// <summary>
        /// RunClickingThrough that fails with the first engine error when the condition never holds.
        /// </summary>
        public static void Until(Func<bool> condition, int maxFrames = 6000)
        {
            if (!RunClickingThrough(condition, maxFrames))
            {
                TurnManager turns = UnityEngine.Object.FindObjectOfType<TurnManager>();
                // Builds the failure detail from the turn state, the opponent's lives, the scale
                // balance and the shown text; with no TurnManager the detail is empty, and with no
                // LifeManager the balance prints blank.
                string state = turns == null ? "" : " turn " + turns.TurnNumber + " phase " + turns.PlayerPhase + " playerTurn " + turns.IsPlayerTurn + " setup " + turns.IsSetupPhase + " ended " + turns.GameEnded
                    + (turns.Opponent != null ? " lives " + turns.Opponent.NumLives : "") + " balance " + Singleton<LifeManager>.Instance?.Balance + " text '" + ShownText() + "'";
                // Appends the first recorded engine error, if any.
                throw new Xunit.Sdk.XunitException("condition not met" + state + (EngineHost.Errors.Count > 0 ? ": " + EngineHost.Errors[0] : ""));
            }
        }

        private void BuildPrefabs()
        {
            GameObject skull = Obj("BossSkull");
            BossSkull bossSkull = skull.AddComponent<BossSkull>();
            List<Animator> flames;
            List<GameObject> smoke;
            // The skull gets the same three flames and hidden smoke as the candle holder.
            AddCandleFlames(skull.transform, out flames, out smoke);
            BattleScene.SetField(bossSkull, "anim", skull.AddComponent<Animator>());
            BattleScene.SetField(bossSkull, "candleFlames", flames);
            BattleScene.SetField(bossSkull, "candleSmoke", smoke);
            Light light = Child<Light>("Light", skull.transform);
            light.intensity = 3f;
            BattleScene.SetField(bossSkull, "light", light);
            BattleScene.SetField(bossSkull, "handAnim", Child<Animator>("Hand", skull.transform));
            BattleScene.SetField(bossSkull, "handCandle", Child<Animator>("HandCandle", skull.transform));
            Resources.Register("Prefabs/CardBattle/BossSkull", EngineHost.MakePrefab(skull));

            foreach (LeshyAnimationController.Mask mask in Enum.GetValues(typeof(LeshyAnimationController.Mask)))
            {
                // One mask prefab for each Mask value, named "Mask" plus the value's name.
                Resources.Register("Prefabs/Opponents/Leshy/Masks/Mask" + mask, EngineHost.MakePrefab(Obj("Mask" + mask)));
            }
            foreach (string id in SCENERY)
            {
                GameObject scenery = Obj(id);
                scenery.AddComponent<Animation>();
                Child<Light>("Light", scenery.transform);
                Resources.Register("Prefabs/Environment/TableEffects/" + id, EngineHost.MakePrefab(scenery));
            }
            GameObject orbiter = Obj("MaskOrbiter");
            LeshyMaskOrbiter maskOrbiter = orbiter.AddComponent<LeshyMaskOrbiter>();
            AutoRotate rotator = Child<AutoRotate>("Rotator", orbiter.transform);
            List<Transform> maskParents = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                Transform parent = Obj("MaskParent" + i, rotator.transform).transform;
                // Three parents 120 degrees apart on a circle of radius 3 around the rotator: i =
                // 0 gives (0, 0, -3), i = 1 about (2.6, 0, 1.5), and i = 2 about (-2.6, 0, 1.5).
                parent.localPosition = Quaternion.Euler(0f, -120f * i, 0f) * new Vector3(0f, 0f, -3f);
                maskParents.Add(parent);
            }
            BattleScene.SetField(maskOrbiter, "maskParents", maskParents);
            BattleScene.SetField(maskOrbiter, "rotator", rotator);
            Resources.Register("Prefabs/Environment/TableEffects/MaskOrbiter", EngineHost.MakePrefab(orbiter));
            Resources.Register("Prefabs/Cards/SelectableCard", EngineHost.MakePrefab(MakeSelectableCard("SelectableCard")));
        }

        /// <summary>
        /// The UI with its screen effects (eyelids, glitch, colour); effects the battle scene
        /// already holds are kept.
        /// </summary>
        public static void BuildUI()
        {
            UIManager manager = UnityEngine.Object.FindObjectOfType<UIManager>();
            // An existing UIManager is reused; the control hints are made only for a new one.
            if (manager == null)
            {
                GameObject ui = Obj("UIManager");
                manager = ui.AddComponent<UIManager>();
                foreach (string side in new[] { "controlsHintRight", "controlsHintLeft" })
                {
                    Animator hint = Child<Animator>(side, ui.transform);
                    hint.gameObject.AddComponent<AnimatingSprite>();
                    BattleScene.SetField(manager, side, hint);
                }
            }
            // The search includes inactive children, so an inactive layer already in the scene is
            // found rather than duplicated.
            ScreenEffectsLayer layer = manager.GetComponentInChildren<ScreenEffectsLayer>(true);
            if (layer == null)
            {
                layer = Child<ScreenEffectsLayer>("ScreenEffects", manager.transform);
            }
            // Each effect is added only when the layer lacks it, so effects the battle scene
            // already built are kept.
            if (layer.GetEffect<EyelidMaskEffect>() == null)
            {
                EyelidMaskEffect eyelids = Child<EyelidMaskEffect>("Eyelids", layer.transform);
                BattleScene.SetField(eyelids, "maskRenderer", eyelids.gameObject.AddComponent<MeshRenderer>());
            }
            if (layer.GetEffect<ScreenGlitchEffect>() == null)
            {
                ScreenGlitchEffect glitch = Child<ScreenGlitchEffect>("Glitch", layer.transform);
                GameObject overlay = Obj("GlitchOverlay", glitch.transform);
                // The overlay starts hidden.
                overlay.SetActive(false);
                BattleScene.SetField(glitch, "glitchOverlay", overlay);
            }
            if (layer.GetEffect<ScreenColorEffect>() == null)
            {
                ScreenColorEffect color = Child<ScreenColorEffect>("Color", layer.transform);
                BattleScene.SetField(color, "colorRenderer", color.gameObject.AddComponent<SpriteRenderer>());
            }
        }

        private void BuildLeshy()
        {
            GameObject leshy = Obj("Leshy");
            Leshy = leshy.AddComponent<LeshyAnimationController>();
            Animator head = Child<Animator>("Head", leshy.transform);
            BattleScene.SetField(Leshy, "headAnim", head);
            BattleScene.SetField(Leshy, "bodyParent", leshy.transform);
            BattleScene.SetField(Leshy, "leftArm", MakeArm("LeftArm", leshy.transform));
            BattleScene.SetField(Leshy, "rightArm", MakeArm("RightArm", leshy.transform));
            // The face parent, eyes, eye renderer and hair hang under the head, and the
            // held-object parent under the body.
            BattleScene.SetField(Leshy, "faceParent", Obj("Face", head.transform).transform);
            GameObject bonelord = Obj("BonelordMask", head.transform);
            // The bonelord mask starts hidden.
            bonelord.SetActive(false);
            BattleScene.SetField(Leshy, "bonelordMask", bonelord);
            BattleScene.SetField(Leshy, "eyesAnim", Child<Animator>("Eyes", head.transform));
            BattleScene.SetField(Leshy, "eyesRenderer", Child<MeshRenderer>("EyesRenderer", head.transform));
            BattleScene.SetField(Leshy, "hairRenderer", Child<MeshRenderer>("Hair", head.transform));
            BattleScene.SetField(Leshy, "heldObjectParents", new List<Transform> { Obj("HeldObjects", leshy.transform).transform });
            GameObject branch = Obj("OliveBranch", leshy.transform);
            // The olive branch gets a collider, so its interactable can be hit like the hands.
            branch.AddComponent<BoxCollider>();
            BattleScene.SetField(Leshy, "oliveBranch", branch.AddComponent<HighlightedInteractable>());
        }

        private static LeshyAnimationController.Arm MakeArm(string name, Transform parent)
        {
            GameObject armObj = Obj(name, parent);
            LeshyAnimationController.Arm arm = armObj.AddComponent<LeshyAnimationController.Arm>();
            BattleScene.SetField(arm, "anim", armObj.AddComponent<Animator>());
            GameObject hand = Obj("Hand", armObj.transform);
            hand.AddComponent<BoxCollider>();
            BattleScene.SetField(arm, "hand", hand.AddComponent<HighlightedInteractable>());
            // Arms are returned inactive.
            armObj.SetActive(false);
            return arm;
        }

        /// <summary>
        /// Three candle flames, each with its hidden smoke, as the boss skull and the candle holder hold them.
        /// </summary>
        private static void AddCandleFlames(Transform parent, out List<Animator> flames, out List<GameObject> smoke)
        {
            // The lists are filled in step, so smoke[i] belongs to flame i; all smoke starts
            // hidden.
            flames = new List<Animator>();
            smoke = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                flames.Add(Child<Animator>("Flame" + i, parent));
                GameObject s = Obj("Smoke" + i, parent);
                s.SetActive(false);
                smoke.Add(s);
            }
        }

        private void BuildCandles()
        {
            GameObject holder = Obj("CandleHolder");
            Candles = holder.AddComponent<CandleHolder>();
            List<Animator> flames;
            List<GameObject> smoke;
            AddCandleFlames(holder.transform, out flames, out smoke);
            BattleScene.SetField(Candles, "anim", holder.AddComponent<Animator>());
            BattleScene.SetField(Candles, "flames", flames);
            BattleScene.SetField(Candles, "smoke", smoke);
            // The extra candle is a plain child object.
            BattleScene.SetField(Candles, "extraCandle", Obj("ExtraCandle", holder.transform));
        }

        /// <summary>
        /// The player's video camera, whose animations a demo's end plays.
        /// </summary>
        public static void BuildVideoCamera()
        {
            // Returns early when a rig exists, since Build calls this every time.
            if (UnityEngine.Object.FindObjectOfType<VideoCameraRig>() != null)
            {
                return;
            }
            GameObject obj = Obj("VideoCameraRig");
            VideoCameraRig rig = obj.AddComponent<VideoCameraRig>();
            BattleScene.SetField(rig, "mainAnim", obj.AddComponent<Animator>());
            // Each named part is made inactive and set on the rig field of the same name.
            foreach (string field in new[] { "recordingParent", "footagePlayerParent", "logoScreenParent", "batteryChargedScreenParent", "newMemoryCardScreenParent", "batteryUI" })
            {
                GameObject part = Obj(field, obj.transform);
                part.SetActive(false);
                BattleScene.SetField(rig, field, part);
            }
            GameObject footage = Obj("FootageMenu", obj.transform);
            footage.SetActive(false);
            BattleScene.SetField(rig, "footageMenu", footage.AddComponent<VideoFootageMenu>());
            GameObject chapters = Obj("ChapterSelect", obj.transform);
            chapters.SetActive(false);
            BattleScene.SetField(rig, "chapterSelectMenu", chapters.AddComponent<ChapterSelectMenu>());
        }

        /// <summary>
        /// Plays on without placing cards: draws from the main pile (the side pile once it is
        /// empty) and rings the bell, until the condition holds or the game ends.
        /// </summary>
        public void PassTurnsUntil(Func<bool> condition, int maxTurns = 10)
        {
            // Stops after maxTurns passes, or as soon as the condition holds or the game ends.
            for (int turn = 0; turn < maxTurns && !condition() && !Scene.Turns.GameEnded; turn++)
            {
                // Waits until the player must draw or can act, so the steps below run at the right
                // phase.
                Until(() => condition() || Scene.Turns.GameEnded || Scene.Turns.IsPlayerDrawPhase || Scene.PlayerCanAct);
                if (Scene.Turns.IsPlayerDrawPhase)
                {
                    // Draws from the main pile while it has cards, otherwise from the side pile.
                    Scene.DrawFrom(Scene.Pile.NumCards > 0 ? Scene.Pile : Scene.SidePile);
                }
                // Rings only when the condition still fails and the player can act, then waits for
                // the next draw phase, the condition or the game end.
                if (!condition() && Scene.PlayerCanAct)
                {
                    Scene.RingBell();
                    Until(() => condition() || Scene.Turns.GameEnded || Scene.Turns.IsPlayerDrawPhase);
                }
            }
        }

        /// <summary>
        /// Five damage onto the opponent's side of the scales during the player's turn, as a card
        /// effect would deal it: the turn ends and the opponent loses a life.
        /// </summary>
        public void DamageOpponent(int damage = 5)
        {
            // The same amount goes to both counts of ShowDamageSequence, and Scene.Run drives the
            // sequence.
            Scene.Run(Singleton<LifeManager>.Instance.ShowDamageSequence(damage, damage, false));
        }

        /// <summary>
        /// The cabin around the table: its hanging lights and the table's dust and fog plane.
        /// </summary>
        private void BuildRoom()
        {
            // A cabin is added only when the scene has no ExplorableAreaManager.
            if (UnityEngine.Object.FindObjectOfType<ExplorableAreaManager>() == null)
            {
                GameObject cabin = Obj("Cabin");
                CabinManager manager = cabin.AddComponent<CabinManager>();
                BattleScene.SetField(manager, "handLight", Child<Light>("HandLight", cabin.transform));
                Light hangingLight = Child<Light>("HangingLight", cabin.transform);
                // The hanging light flickers, like the one the cabin manager holds.
                hangingLight.gameObject.AddComponent<FlickerLight>();
                BattleScene.SetField(manager, "hangingLight", hangingLight);
                BattleScene.SetField(manager, "hangingLightFlame", Child<Animator>("HangingLightFlame", cabin.transform));
                BattleScene.SetField(manager, "puzzleWardrobe", Obj("Wardrobe", cabin.transform));
                BattleScene.SetField(manager, "candlesPuzzle", Obj("CandlesPuzzle", cabin.transform));
                BattleScene.SetField(manager, "hangingCardsLight", Child<Light>("HangingCardsLight", cabin.transform));
                BattleScene.SetField(manager, "westWall", Obj("WestWall", cabin.transform));
            }
            TableVisualEffectsManager effects = UnityEngine.Object.FindObjectOfType<TableVisualEffectsManager>();
            // A table transform is made only when the scene has none.
            if (Scene.Table == null)
            {
                BattleScene.SetField(effects, "table", Obj("Table", effects.transform).transform);
            }
            // Dust and the fog plane are always set, whether or not the cabin was built.
            BattleScene.SetField(effects, "dustParticles", Child<ParticleSystem>("Dust", effects.transform));
            FogPlane = Obj("FogPlane", effects.transform);
            FogPlane.SetActive(false);
            BattleScene.SetField(effects, "fogPlane", FogPlane);
        }

        private void BuildCameraEffects()
        {
            // An existing CameraEffects is reused as is; Fog then stays null.
            if (UnityEngine.Object.FindObjectOfType<CameraEffects>() != null)
            {
                CameraFx = UnityEngine.Object.FindObjectOfType<CameraEffects>();
                return;
            }
            // Placed under the scene's camera parent.
            GameObject fx = Obj("CameraEffects", Scene.Views.CameraParent);
            CameraFx = fx.AddComponent<CameraEffects>();
            BattleScene.SetField(CameraFx, "fadeAnim", fx.AddComponent<Animator>());
            Fog = Obj("Fog", fx.transform);
            Fog.SetActive(false);
            BattleScene.SetField(CameraFx, "fog", Fog);
            BattleScene.SetField(CameraFx, "underwaterEffect", Obj("Underwater", fx.transform));
        }
    }

    /// <summary>
    /// Runs the test's text recording coroutine.
    /// </summary>
    public class TextRecorder : MonoBehaviour
    {
    }
}
