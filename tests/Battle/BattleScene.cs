/*
 * The code builds a complete card battle table from bare GameObjects and then drives it frame by
 * frame for tests. Build runs every builder inside one EngineHost.Build, so private serialized
 * fields, which are set by name through SetField, are in place before Awake. The builders run in
 * order: prefabs first, because BuildTable hands CardPrefab and GiantCardPrefab to the spawner,
 * then cameras, the cursor and the table, and the caller's extra step last. Flags on
 * SaveManager.SaveFile choose between the Part 1, Part 3 and Grimora versions of the managers,
 * piles, resources and scales. Once built, StartBattle starts the game, and input helpers set
 * Physics.PointerHit, tap keys and run frames until a condition holds. The static deckSetFor ties
 * the deck and seed to the current save file.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DiskCardGame;
using UnityEngine;

namespace Tests.Battle
{
    /// <summary>
    /// The 3D card battle table as a Part 1 scene holds it: turn manager with its combat phase
    /// manager, board with player/opponent/queue slots and bell, hand, draw piles, resources,
    /// life manager with scales, camera rig and view manager, interaction cursor, and the card,
    /// deck and weight prefabs. Build() makes it; StartBattle() runs TurnManager.StartGame.
    /// </summary>
    public partial class BattleScene
    {
        /// <summary>
        /// This is the Resources path under which BuildPrefabs registers the Deck prefab.
        /// </summary>
        public const string DECK_PREFAB = "Prefabs/CardBattle/Deck";

        /// <summary>
        /// This holds the save file that last received a deck, compared by reference. A new
        /// SaveManager.SaveFile therefore gets a fixed seed and, if SetDeck has not been called for
        /// it, the default deck.
        /// </summary>
        private static SaveFile deckSetFor;

        public TurnManager Turns;
        public BoardManager3D Board;
        public CombatBell3D Bell;
        /// <summary>
        /// BuildBoard fills each list with four slots, where the list index equals the slot's
        /// index: column 0 on the left through column 3 on the right.
        /// </summary>
        public List<CardSlot> PlayerSlots = new List<CardSlot>();
        public List<CardSlot> OpponentSlots = new List<CardSlot>();
        /// <summary>
        /// These queue slots are plain highlighted colliders, not CardSlots. Queued cards are
        /// reached through the board manager, not through this list.
        /// </summary>
        public List<HighlightedInteractable> QueueSlots = new List<HighlightedInteractable>();
        public PlayerHand3D Hand;
        public CardDrawPiles3D Piles;
        /// <summary>
        /// Pile is the main draw pile and SidePile is the second pile, which shares Pile's
        /// card-back prefab.
        /// </summary>
        public CardPile Pile;
        public CardPile SidePile;
        public ResourcesManager Resources;
        public LifeManager Life;
        public Scales3D Scales;
        public ViewManager Views;
        public InteractionCursor Cursor;
        public CardSpawner Spawner;
        public BoonsHandler Boons;
        public GlobalTriggerHandler Triggers;
        public TextDisplayer Text;
        public Transform Table;
        public CardRenderCamera RenderCamera;
        public CardDisplayer3D Displayer;
        public GameObject CardPrefab;
        public GameObject SelectableCardPrefab;
        public GameObject GiantCardPrefab;

        /// <summary>
        /// Builds the scene inside one EngineHost.Build, so every serialized field is set before
        /// Awake. extra runs inside the same Build to add or change objects.
        /// </summary>
        public static BattleScene Build(Action<BattleScene> extra = null)
        {
            // Calling SetDeck before Build keeps the caller's deck. Otherwise every new save gets
            // Stoat, Wolf, Wolf, Snapper and seed 0.
            if (deckSetFor != SaveManager.SaveFile)
            {
                SetDeck("Stoat", "Wolf", "Wolf", "Snapper");
            }
            BattleScene s = new BattleScene();
            EngineHost.Build(() =>
            {
                // Prefabs come first because BuildTable's spawner stores them. The extra step runs
                // last so it can read Views, Table and the other fields set before it.
                s.BuildPrefabs();
                s.BuildCamera();
                s.BuildCardRenderCamera();
                s.BuildCursor();
                s.BuildTable();
                extra?.Invoke(s);
            });
            return s;
        }

        /// <summary>
        /// Builds the table as the named scene (loaded through SceneManager, so the save reads the
        /// part from the scene name, e.g. "Part1_Grimora" for a Grimora run).
        /// </summary>
        public static BattleScene BuildScene(string sceneName, Action<BattleScene> extra = null)
        {
            BattleScene scene = null;
            // The builder sets scene only when LoadScene invokes it. The value returned is
            // whatever scene holds once LoadScene has returned.
            UnityEngine.SceneManagement.SceneManager.RegisterSceneBuilder(sceneName, () => scene = Build(extra));
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
            return scene;
        }

        /// <summary>
        /// Starts a battle against a Part 1 blueprint with no terrain, then runs frames until the
        /// player's first main phase (or the given frame limit).
        /// </summary>
        public void StartBattle(string blueprint = "Tier0_Encounter", int difficulty = 0, bool untilMainPhase = true)
        {
            CardBattleNodeData node = new CardBattleNodeData();
            // Only the blueprint name is needed, because the path under
            // Data/EncounterBlueprints/Part1 is added here.
            node.blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/" + blueprint);
            node.difficulty = difficulty;
            // An empty list of start conditions means the battle starts with no cards already on
            // the board.
            node.PredefinedStartConditions = new List<EncounterData.StartCondition>();
            StartBattle(node, untilMainPhase);
        }

        public void StartBattle(CardBattleNodeData node, bool untilMainPhase = true)
        {
            // When untilMainPhase is false, the call returns right after StartGame and no frames
            // have run yet.
            Turns.StartGame(node);
            if (untilMainPhase)
            {
                RunUntilMainPhase();
            }
        }

        /// <summary>
        /// The player's main phase has begun and the hand and bell have been unlocked.
        /// </summary>
        public bool PlayerCanAct
        {
            get
            {
                // All three must hold: it must be the player's main phase, the bell must be
                // allowed to start combat, and the hand must not be locked for playing.
                return Turns.IsPlayerMainPhase && Turns.PlayerCanInitiateCombat && !Hand.PlayingLocked;
            }
        }

        /// <summary>
        /// Starts a battle whose opponent queues the named cards turn by turn (null for an empty
        /// turn), e.g. Plan(new[] {"Wolf"}, null, new[] {"Bee", "Bee"}).
        /// </summary>
        public void StartBattle(Opponent.Type type, params string[][] turnPlan)
        {
            EncounterData encounter = new EncounterData();
            encounter.opponentType = type;
            foreach (string[] turn in turnPlan)
            {
                List<CardInfo> cards = new List<CardInfo>();
                // A null turn still adds an empty list, so turn positions are kept. For example,
                // (null, {"Wolf"}) plays nothing on turn 1 and the Wolf on turn 2.
                if (turn != null)
                {
                    foreach (string name in turn)
                    {
                        cards.Add(CardLoader.GetCardByName(name));
                    }
                }
                encounter.opponentTurnPlan.Add(cards);
            }
            Turns.StartGame(encounter);
            RunUntilMainPhase();
        }

        public bool RunUntilMainPhase(int maxFrames = 6000)
        {
            // Stopping also on GameEnded keeps a battle that ends early from using up all
            // maxFrames. The result is RunUntil's result.
            return RunUntil(() => PlayerCanAct || Turns.GameEnded, maxFrames);
        }

        /// <summary>
        /// Puts the object's collider under the pointer and clicks (press one frame, release the
        /// next), as the interaction cursor sees a mouse click.
        /// </summary>
        public void Click(Component target, int framesAfter = 2)
        {
            // The pointer hit stays set for one frame before the press, so the cursor sees the
            // object under it first. It is left set afterwards, and PlayFromHand, RingBell and
            // DrawFrom clear it.
            Physics.PointerHit = target.GetComponent<Collider>();
            EngineHost.RunFrame();
            Input.TapKey(KeyCode.Mouse0);
            // With the default framesAfter of 2, three frames run after the tap: one for the
            // release and two more.
            EngineHost.RunFrames(1 + framesAfter);
        }

        public void Hover(Component target)
        {
            // A null target clears the pointer hit, so nothing is hovered.
            Physics.PointerHit = target == null ? null : target.GetComponent<Collider>();
            EngineHost.RunFrame();
        }

        /// <summary>
        /// Clicks a hand card, then the slots given (sacrifices first, then the empty slot), and
        /// waits until the card is no longer choosing a slot.
        /// </summary>
        public void PlayFromHand(PlayableCard card, params CardSlot[] slots)
        {
            Click(card);
            // The 30 frames after each click give the card or slot time to react before the next
            // click.
            EngineHost.RunFrames(30);
            foreach (CardSlot slot in slots)
            {
                Click(slot);
                EngineHost.RunFrames(30);
            }
            // The wait lasts at most 600 frames, and no error is raised if the card is still
            // choosing a slot after that.
            RunUntil(() => !Hand.ChoosingSlot, 600);
            // The pointer is cleared so that later frames do not keep hovering the last slot
            // clicked.
            Physics.PointerHit = null;
        }

        public void RingBell()
        {
            // The bell is clicked after at most 600 frames, even if it never became pressable.
            RunUntil(() => Bell.Pressable, 600);
            Click(Bell);
            Physics.PointerHit = null;
        }

        /// <summary>
        /// Rings the bell and runs the opponent's turn, until the next turn's draw phase waits for
        /// a pile click (or, with draw, after drawing from the main pile, until the main phase).
        /// </summary>
        public void EndTurn(bool draw = false, int maxFrames = 6000)
        {
            // The turn number is recorded before ringing, so the wait below stops only on a later
            // turn or when the game ends.
            int turn = Turns.TurnNumber;
            RingBell();
            // A later turn is ready once the player can act or the draw phase waits on either
            // pile. That covers hands that skip the draw and those that stop at it.
            RunUntil(() => Turns.GameEnded || (Turns.TurnNumber > turn && (PlayerCanAct || CanDrawFrom(Pile) || CanDrawFrom(SidePile))), maxFrames);
            if (draw && Turns.IsPlayerDrawPhase)
            {
                // The main pile is used while the deck holds cards, and the side pile once the
                // deck is empty.
                DrawFrom(Piles.Deck.CardsInDeck > 0 ? Pile : SidePile);
            }
        }

        /// <summary>
        /// Clicks the main pile (or the side pile) during a draw phase, and waits for main phase.
        /// </summary>
        public void DrawFrom(CardPile pile)
        {
            // The pile is clicked after at most 600 frames, whether or not drawing became
            // possible.
            RunUntil(() => CanDrawFrom(pile), 600);
            Click(pile);
            Physics.PointerHit = null;
            RunUntilMainPhase();
        }

        /// <summary>
        /// Replaces the run's deck (the Part 1 current deck) with the named cards and drops the
        /// run's rigged draws; the first call for a save also fixes its random seed to 0. Without
        /// it, Build uses plain Stoat, Wolf, Wolf, Snapper.
        /// </summary>
        public static void SetDeck(params string[] names)
        {
            // A new save takes its seed from the clock; a fixed one keeps shuffles and picks the
            // same from run to run.
            if (deckSetFor != SaveManager.SaveFile)
            {
                // Only the first call for a save sets the seed to 0. Later calls for the same save
                // leave the seed as it is, so shuffles continue from there.
                SaveManager.SaveFile.randomSeed = 0;
            }
            deckSetFor = SaveManager.SaveFile;
            // The rigged draws are cleared so the deck order comes only from the shuffle with the
            // fixed seed.
            RunState.Run.riggedDraws.Clear();
            FillDeck(RunState.Run.playerDeck, names);
        }

        /// <summary>
        /// Replaces a deck's cards, e.g. FillDeck(Part3SaveData.Data.deck, "Automaton").
        /// </summary>
        public static void FillDeck(DeckInfo deck, params string[] names)
        {
            // The deck is cleared first, so no names leaves it empty, and repeated names add one
            // copy each.
            deck.Cards.Clear();
            foreach (string name in names)
            {
                deck.AddCard(CardLoader.GetCardByName(name));
            }
        }

        /// <summary>
        /// The draw phase is waiting for a click on this pile.
        /// </summary>
        public bool CanDrawFrom(CardPile pile)
        {
            // CanDrawFromPile is read through reflection, whether it is public or not, and cast to
            // bool. The pile must also be enabled and it must be the player's draw phase.
            return Turns.IsPlayerDrawPhase && pile.Enabled && (bool)typeof(CardPile).GetProperty("CanDrawFromPile", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(pile);
        }

        public PlayableCard HandCard(string name)
        {
            // This returns the first hand card whose name matches, or null if there is none.
            return Hand.CardsInHand.Find((PlayableCard x) => x.Info.name == name);
        }

        /// <summary>
        /// Spawns a card straight into a slot, without triggers, for tests that need a board.
        /// </summary>
        public PlayableCard PutCard(string name, CardSlot slot, Action<CardInfo> modify = null)
        {
            CardInfo info = CardLoader.GetCardByName(name);
            // modify changes the CardInfo before the card is created, so the spawned card is built
            // from the changed info.
            modify?.Invoke(info);
            bool done = false;
            // The creation coroutine runs on the board manager. If it does not finish within 600
            // frames, the slot's current card is returned, which may be null, and no error is
            // raised.
            Board.StartCoroutine(Sequence());
            RunUntil(() => done, 600);
            return slot.Card;

            System.Collections.IEnumerator Sequence()
            {
                yield return Board.CreateCardInSlot(info, slot, 0f, false);
                done = true;
            }
        }

        /// <summary>
        /// Runs a coroutine on the turn manager's object to its end.
        /// </summary>
        public void Run(System.Collections.IEnumerator routine, int maxFrames = 6000)
        {
            bool done = false;
            // Wrap sets done only after routine has finished, because yielding an IEnumerator
            // waits for it to run to the end.
            Turns.StartCoroutine(Wrap());
            RunUntil(() => done, maxFrames);
            // Unlike PutCard, a timeout here throws instead of returning, so a coroutine that
            // never ends fails the test.
            if (!done)
            {
                throw new TimeoutException("coroutine did not end");
            }

            System.Collections.IEnumerator Wrap()
            {
                yield return routine;
                done = true;
            }
        }

        /// <summary>
        /// Runs frames until the condition holds, clicking through any line that waits for input
        /// (as a player reading the dialogue does).
        /// </summary>
        public bool RunUntil(Func<bool> condition, int maxFrames = 6000)
        {
            int frame = 0;
            return EngineHost.RunUntil(() =>
            {
                // frame counts only the frames in which an input-waiting line is showing. Return
                // is tapped on the 1st, 5th, 9th, and so on of those frames, which spaces the taps
                // four frames apart.
                if (Text.Displaying && Text.CurrentAdvanceMode == TextDisplayer.MessageAdvanceMode.Input && frame++ % 4 == 0)
                {
                    Input.TapKey(KeyCode.Return);
                }
                // The condition is checked after any tap in the same frame, so the frame counter
                // does not add to maxFrames.
                return condition();
            }, maxFrames);
        }

        public static void SetField(object target, string field, object value)
        {
            // The field name must match the component's own field name, and the value's type must
            // fit it.
            Tests.Pixel.EngineTestAccess.Set(target, field, value);
        }

        public static GameObject Obj(string name, Transform parent = null, Vector3 localPos = default(Vector3))
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // worldPositionStays is false, so the object takes on the parent's transform, and
                // localPos then places it relative to the parent. Without a parent, localPos is
                // the world position.
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = localPos;
            return go;
        }

        public static T Child<T>(string name, Transform parent, Vector3 localPos = default(Vector3)) where T : Component
        {
            return Obj(name, parent, localPos).AddComponent<T>();
        }

        private void BuildPrefabs()
        {
            // Part 3 saves use a disk card as the playable prefab. The giant card prefab is the
            // paper version for every part.
            bool part3 = SaveManager.SaveFile.IsPart3;
            CardPrefab = EngineHost.MakePrefab(part3 ? MakeDiskCard("DiskCard") : MakeCard("PlayableCard"));
            GiantCardPrefab = EngineHost.MakePrefab(MakeCard("PlayableCard_Giant"));
            if (part3)
            {
                BuildPart3Prefabs();
            }

            GameObject deck = Obj("Deck");
            Deck deckComponent = deck.AddComponent<Deck>();
            // The Deck prefab's tutor array is a child object, so each copy made from the prefab
            // gets its own array.
            SetField(deckComponent, "tutorCardArray", Child<SelectableCardArray>("TutorCardArray", deck.transform));
            SelectableCardPrefab = MakeSelectableCard("SelectableCard");
            // The selectable card is registered under the path the game loads it from. Without
            // this, loading a selectable card by that path finds nothing.
            UnityEngine.Resources.Register("Prefabs/Cards/SelectableCard", SelectableCardPrefab);
            UnityEngine.Resources.Register(DECK_PREFAB, EngineHost.MakePrefab(deck));

            GameObject weight = Obj("Weight");
            weight.AddComponent<MeshRenderer>();
            weight.AddComponent<BoxCollider>();
            weight.AddComponent<Rigidbody>();
            // This weight prefab is registered for the scales. It has a renderer, collider and
            // rigidbody.
            UnityEngine.Resources.Register("Prefabs/Environment/ScaleWeights/Weight", EngineHost.MakePrefab(weight));
        }

        /// <summary>
        /// A card the player picks from a spread (tutor, choices); its face drawn like a hand card.
        /// </summary>
        public static GameObject MakeSelectableCard(string name)
        {
            GameObject card = Obj(name);
            card.AddComponent<BoxCollider>();
            SelectableCard selectable = card.AddComponent<SelectableCard>();
            GameObject animObj = Obj("Anim", card.transform);
            animObj.AddComponent<Animator>();
            PaperCardAnimationController anim = animObj.AddComponent<PaperCardAnimationController>();
            MeshRenderer cardBase = Child<MeshRenderer>("CardBase", animObj.transform);
            // Both the flat and the bendable renderer get two materials each.
            cardBase.sharedMaterials = new Material[] { new Material(), new Material() };
            PaperRenderStatsLayer layer = cardBase.gameObject.AddComponent<PaperRenderStatsLayer>();
            SkinnedMeshRenderer bendable = Child<SkinnedMeshRenderer>("CardBase_Bendable", cardBase.transform);
            bendable.sharedMaterials = new Material[] { new Material(), new Material() };
            SetField(layer, "bendableCardRenderer", bendable);
            SetCardMarkers(anim, cardBase);
            SetField(selectable, "animationParent", animObj.transform);
            SetField(selectable, "dustParticles", Child<ParticleSystem>("Dust", card.transform));
            return card;
        }

        /// <summary>
        /// The player's first-person rig, whose one-shot animations show boon cards; call inside
        /// Build.
        /// </summary>
        public void BuildFirstPersonRig()
        {
            GameObject boonAnimation = Obj("BoonCardTriggerAnimation");
            // The boon card is put under the animation object that is registered at the
            // first-person animation path, so loading that animation brings a selectable card with
            // it.
            MakeSelectableCard("BoonCard").transform.SetParent(boonAnimation.transform);
            UnityEngine.Resources.Register("Prefabs/FirstPersonAnimations/BoonCardTriggerAnimation", boonAnimation);
            GameObject player = Obj("FirstPersonController");
            player.AddComponent<FirstPersonController>().enabled = false;
            // The pixel camera is read from Views, which BuildCamera sets, so this must run in
            // Build's extra step after the cameras are built.
            SetField(player.AddComponent<FirstPersonAnimationController>(), "pixelCamera", Views.GetComponent<ViewManager>() != null ? Get<Camera>(Views, "pixelCamera") : null);
        }

        public static T Get<T>(object target, string field)
        {
            return Tests.Pixel.EngineTestAccess.Get<T>(target, field);
        }

        private static GameObject MakeCard(string name)
        {
            // This card has the same animated parts as a selectable card, but with a PlayableCard
            // component and no materials set on its renderers.
            GameObject card = Obj(name);
            card.AddComponent<BoxCollider>();
            card.AddComponent<PlayableCard>();
            GameObject animObj = Obj("Anim", card.transform);
            animObj.AddComponent<Animator>();
            PaperCardAnimationController anim = animObj.AddComponent<PaperCardAnimationController>();
            MeshRenderer cardBase = Child<MeshRenderer>("CardBase", animObj.transform);
            PaperRenderStatsLayer layer = cardBase.gameObject.AddComponent<PaperRenderStatsLayer>();
            SetField(layer, "bendableCardRenderer", Child<SkinnedMeshRenderer>("CardBase_Bendable", cardBase.transform));
            SetCardMarkers(anim, cardBase);
            return card;
        }

        /// <summary>
        /// A paper card's renderer, markers and particles, as its animation controller holds them.
        /// </summary>
        private static void SetCardMarkers(PaperCardAnimationController anim, MeshRenderer cardBase)
        {
            GameObject animObj = anim.gameObject;
            // The same card base that draws the face is the animation controller's card renderer.
            SetField(anim, "cardRenderer", cardBase);
            SetField(anim, "sacrificeMarker", Obj("SacrificeMarker", animObj.transform));
            SetField(anim, "sacrificeHoverMarker", Obj("SacrificeHoverMarker", animObj.transform));
            SetField(anim, "damageParticles", Child<ParticleSystem>("DamageParticles", animObj.transform));
            SetField(anim, "deathParticles", Obj("DeathParticles", animObj.transform));
            SetField(anim, "damageMarks", Child<MeshRenderer>("DamageMarks", animObj.transform));
            SetField(anim, "dustParticles", Obj("DustParticles", animObj.transform));
            SetField(anim, "bloodCostParticles", Obj("BloodCostParticles", animObj.transform));
            SetField(anim, "fishHookMarker", Child<MeshRenderer>("FishHookMarker", animObj.transform));
        }

        private void BuildCamera()
        {
            GameObject rig = Obj("CameraRig");
            Camera cam = Child<Camera>("Main Camera", rig.transform);
            // The MainCamera tag lets Unity's Camera.main find this camera.
            cam.gameObject.tag = "MainCamera";
            GameObject managers = Obj("ViewManager");
            Views = managers.AddComponent<ViewManager>();
            // The controller sits on the same object as the ViewManager, which reaches it through
            // its controller field.
            ViewController controller = managers.AddComponent<ViewController>();
            SetField(Views, "cameraParent", rig.transform);
            SetField(Views, "pixelCamera", cam);
            SetField(Views, "controller", controller);
        }

        /// <summary>
        /// The shared snapshot camera with its card displayer (name, attack and health texts,
        /// portrait, sigil and stat icons), and the live-render camera prefabs.
        /// </summary>
        private void BuildCardRenderCamera()
        {
            GameObject rig = Obj("CardRenderCamera");
            RenderCamera = rig.AddComponent<CardRenderCamera>();
            // Part 3 saves draw card faces with the disk-screen displayer. Other saves use the
            // plain 3D displayer.
            Displayer = SaveManager.SaveFile.IsPart3 ? MakeDisplayer<DiskScreenCardDisplayer>(rig.transform) : MakeDisplayer(rig.transform);
            SetField(RenderCamera, "cardDisplayer", Displayer);
            // The snapshot and live textures for normal cards are 125 by 190. The giant card's
            // live texture is twice as wide, at 250 by 190.
            SetField(RenderCamera, "snapshotRenderTexture", new RenderTexture(125, 190, 0));
            SetField(RenderCamera, "snapshotEmissionRenderTexture", new RenderTexture(125, 190, 0));
            SetField(RenderCamera, "liveRenderTexture", new RenderTexture(125, 190, 0));
            SetField(RenderCamera, "liveEmissionRenderTexture", new RenderTexture(125, 190, 0));
            SetField(RenderCamera, "giantLiveRenderTexture", new RenderTexture(250, 190, 0));
            // Each live camera prefab carries its own emission camera and displayer, separate from
            // the shared snapshot displayer.
            SetField(RenderCamera, "liveCardCameraPrefab", EngineHost.MakePrefab(MakeLiveCamera("LiveCardCamera")));
            SetField(RenderCamera, "giantLiveCardCameraPrefab", EngineHost.MakePrefab(MakeLiveCamera("GiantLiveCardCamera")));
        }

        private static GameObject MakeLiveCamera(string name)
        {
            GameObject cam = Obj(name);
            cam.AddComponent<Camera>();
            Child<Camera>("EmissionRenderCamera", cam.transform);
            MakeDisplayer(cam.transform);
            return cam;
        }

        private static CardDisplayer3D MakeDisplayer(Transform parent)
        {
            return MakeDisplayer<CardDisplayer3D>(parent);
        }

        /// <summary>
        /// A card face displayer with its texts, portrait, tribe icons, decal, sigil and stat icons.
        /// </summary>
        public static T MakeDisplayer<T>(Transform parent) where T : CardDisplayer3D
        {
            GameObject obj = Obj("CardDisplayer", parent);
            obj.AddComponent<MeshRenderer>();
            T displayer = obj.AddComponent<T>();
            foreach (string text in new[] { "nameText", "healthText", "attackText" })
            {
                GameObject textObj = Obj(text, obj.transform);
                textObj.AddComponent<MeshRenderer>();
                // Each text object's name is also the displayer field it fills, so the three names
                // must match those fields.
                SetField(displayer, text, textObj.AddComponent<TMPro.TextMeshPro>());
            }
            SetField(displayer, "portraitRenderer", Child<SpriteRenderer>("Portrait", obj.transform));
            SetField(displayer, "emissivePortraitRenderer", Child<SpriteRenderer>("EmissivePortrait", obj.transform));
            SetField(displayer, "decalRenderers", new List<Renderer> { Child<MeshRenderer>("Decal", obj.transform) });
            SetField(displayer, "tribeIconRenderers", new List<SpriteRenderer> { Child<SpriteRenderer>("TribeIcon0", obj.transform), Child<SpriteRenderer>("TribeIcon1", obj.transform) });
            SetField(displayer, "defaultCardBackground", new Texture2D());
            CardAbilityIcons icons = Child<CardAbilityIcons>("AbilityIcons", obj.transform);
            List<GameObject> groups = new List<GameObject>();
            // Group i holds i icons, so DefaultIcons_1 has one icon and DefaultIcons_2 has two.
            // Every icon has a renderer, a collider and an interactable.
            for (int i = 1; i <= 2; i++)
            {
                GameObject group = Obj("DefaultIcons_" + i, icons.transform);
                for (int j = 0; j < i; j++)
                {
                    GameObject icon = Obj("Icon" + j, group.transform);
                    icon.AddComponent<MeshRenderer>();
                    icon.AddComponent<BoxCollider>();
                    icon.AddComponent<AbilityIconInteractable>();
                }
                groups.Add(group);
            }
            SetField(icons, "defaultIconGroups", groups);
            GameObject extra = Obj("ExtraIcon", icons.transform);
            extra.AddComponent<MeshRenderer>();
            extra.AddComponent<BoxCollider>();
            // One extra icon is added outside the default groups, in its own list.
            SetField(icons, "extraIcons", new List<AbilityIconInteractable> { extra.AddComponent<AbilityIconInteractable>() });
            CardStatIcons stats = Child<CardStatIcons>("StatIcons", obj.transform);
            foreach (string field in new[] { "healthIconRenderer", "attackIconRenderer" })
            {
                GameObject icon = Obj(field, stats.transform);
                MeshRenderer renderer = icon.AddComponent<MeshRenderer>();
                icon.AddComponent<BoxCollider>();
                icon.AddComponent<StatIconInteractable>();
                // The health and attack icons are assigned by field name, and each is clickable
                // through its collider and StatIconInteractable.
                SetField(stats, field, renderer);
            }
            return displayer;
        }

        private void BuildCursor()
        {
            GameObject cursorObj = Obj("InteractionCursor");
            cursorObj.AddComponent<GamepadInputHandler>();
            Cursor = cursorObj.AddComponent<InteractionCursor>();
            Camera rayCamera = Child<Camera>("RayCamera", cursorObj.transform);
            SetField(Cursor, "rayCamera", rayCamera);
            GameObject alt = Obj("AltInput", cursorObj.transform);
            SetField(Cursor, "altInputParent", alt);
            SetField(Cursor, "altInputCursor", Child<SpriteRenderer>("AltCursor", alt.transform));
            SetField(Cursor, "altInputTrailEffect", Child<CursorTrailEffect>("AltTrail", alt.transform));
            SetField(Cursor, "altInputHint", Child<SpriteRenderer>("AltHint", alt.transform));
            SetField(Cursor, "altInputHintTrailEffect", Child<CursorTrailEffect>("AltHintTrail", alt.transform));
            SetField(Cursor, "mainCursor", Child<SpriteRenderer>("MainCursor", cursorObj.transform));
            SetField(Cursor, "trailEffect", Child<CursorTrailEffect>("Trail", cursorObj.transform));
            List<Sprite> sprites = new List<Sprite>();
            List<Sprite> downSprites = new List<Sprite>();
            // One blank sprite is added to each list for every CursorType value, in the order
            // Enum.GetValues returns them, so every cursor type has a normal and a pressed entry.
            foreach (CursorType type in Enum.GetValues(typeof(CursorType)))
            {
                sprites.Add(new Sprite());
                downSprites.Add(new Sprite());
            }
            SetField(Cursor, "cursorTextures", sprites);
            SetField(Cursor, "cursorDownTextures", downSprites);
        }

        private void BuildTable()
        {
            GameObject managers = Obj("CardBattleManagers");
            Turns = managers.AddComponent<TurnManager>();
            // Part 3 saves get their own combat phase manager and the P03 setup. Other saves get
            // the 3D combat phase manager.
            if (SaveManager.SaveFile.IsPart3)
            {
                managers.AddComponent<Part3CombatPhaseManager>();
                BuildP03();
            }
            else
            {
                managers.AddComponent<CombatPhaseManager3D>();
            }
            Triggers = Obj("GlobalTriggerHandler").AddComponent<GlobalTriggerHandler>();
            Boons = Obj("BoonsHandler").AddComponent<BoonsHandler>();
            // The Grimora check comes before the Part 3 check, so a save flagged as both gets
            // Grimora's items manager.
            if (SaveManager.SaveFile.IsGrimora)
            {
                Obj("ItemsManager").AddComponent<GrimoraItemsManager>();
            }
            else if (SaveManager.SaveFile.IsPart3)
            {
                Obj("ItemsManager").AddComponent<ItemsManager>();
            }
            else
            {
                Obj("ItemsManager").AddComponent<Part1ItemsManager>();
            }
            Table = Obj("Table").transform;
            // The effects manager needs Table, so it is added after Table is created.
            SetField(Obj("TableVisualEffectsManager").AddComponent<TableVisualEffectsManager>(), "table", Table);
            BuildTextDisplayer();
            BuildUI();

            // The spawner receives the prefabs that BuildPrefabs made, which is why Build runs
            // BuildPrefabs before BuildTable.
            GameObject spawnerObj = Obj("CardSpawner");
            Spawner = spawnerObj.AddComponent<CardSpawner>();
            SetField(Spawner, "playableCardPrefab", CardPrefab);
            SetField(Spawner, "giantPlayableCardPrefab", GiantCardPrefab);

            BuildBoard();
            BuildHand();
            BuildPiles();
            BuildResources();
            BuildLife();
        }

        /// <summary>
        /// The opponent figure of the Part 1 table (arms, eyes, olive branch); call inside Build.
        /// With it, Default opponents spawn as Part1Opponent.
        /// </summary>
        public LeshyAnimationController BuildLeshy()
        {
            // The figure is placed at (0, 5, 6), above and behind the opponent's queue row.
            GameObject leshyObj = Obj("Leshy", null, new Vector3(0f, 5f, 6f));
            Animator head = Child<Animator>("Head", leshyObj.transform);
            LeshyAnimationController leshy = leshyObj.AddComponent<LeshyAnimationController>();
            SetField(leshy, "headAnim", head);
            SetField(leshy, "bodyParent", leshyObj.transform);
            SetField(leshy, "leftArm", MakeArm("LeftArm", leshyObj.transform));
            SetField(leshy, "rightArm", MakeArm("RightArm", leshyObj.transform));
            SetField(leshy, "faceParent", Obj("Face", head.transform).transform);
            SetField(leshy, "bonelordMask", Obj("BonelordMask", head.transform));
            SetField(leshy, "eyesAnim", Child<Animator>("Eyes", head.transform));
            // Find looks up the "Eyes" child made just above, so the eyes renderer ends up on the
            // same object as the eyes animator.
            SetField(leshy, "eyesRenderer", head.transform.Find("Eyes").gameObject.AddComponent<MeshRenderer>());
            SetField(leshy, "hairRenderer", Child<MeshRenderer>("Hair", head.transform));
            GameObject branch = Obj("OliveBranch", leshyObj.transform);
            branch.AddComponent<BoxCollider>();
            SetField(leshy, "oliveBranch", branch.AddComponent<MainInputInteractable>());
            return leshy;
        }

        private static LeshyAnimationController.Arm MakeArm(string name, Transform parent)
        {
            GameObject armObj = Obj(name, parent);
            armObj.AddComponent<Animator>();
            GameObject hand = Obj("Hand", armObj.transform);
            hand.AddComponent<BoxCollider>();
            LeshyAnimationController.Arm arm = armObj.AddComponent<LeshyAnimationController.Arm>();
            // Each arm's animator is on the arm's own object, and its clickable hand is a child
            // with a collider.
            SetField(arm, "anim", armObj.GetComponent<Animator>());
            SetField(arm, "hand", hand.AddComponent<MainInputInteractable>());
            return arm;
        }

        private void BuildUI()
        {
            GameObject uiObj = Obj("UIManager");
            UIManager ui = uiObj.AddComponent<UIManager>();
            // Each control hint has an Animator and an AnimatingSprite on the same object.
            Animator right = Child<Animator>("ControlsHintRight", uiObj.transform);
            right.gameObject.AddComponent<AnimatingSprite>();
            Animator left = Child<Animator>("ControlsHintLeft", uiObj.transform);
            left.gameObject.AddComponent<AnimatingSprite>();
            SetField(ui, "controlsHintRight", right);
            SetField(ui, "controlsHintLeft", left);
            ScreenEffectsLayer effects = Child<ScreenEffectsLayer>("Effects", uiObj.transform);
            EyelidMaskEffect eyelids = Child<EyelidMaskEffect>("EyelidMask", effects.transform);
            // The eyelid mask draws with a renderer on its own object, under the screen effects
            // layer.
            SetField(eyelids, "maskRenderer", eyelids.gameObject.AddComponent<MeshRenderer>());
        }

        private void BuildTextDisplayer()
        {
            GameObject textObj = Obj("TextDisplayer");
            Text = textObj.AddComponent<TextDisplayer>();
            UnityEngine.UI.Text textMesh = Child<UnityEngine.UI.Text>("Text", textObj.transform);
            SetField(Text, "textMesh", textMesh);
            // The text animation is added to the same object as the text, which TextDisplayer
            // holds as textMesh.
            SetField(Text, "textAnimation", textMesh.gameObject.AddComponent<I2.TextAnimation.TextAnimation>());
            GameObject triangleParent = Obj("TriangleParent", textObj.transform);
            SetField(Text, "triangleAnim", Child<Animator>("Triangle", triangleParent.transform));
            SetField(Text, "triangleImage", triangleParent.AddComponent<UnityEngine.UI.Image>());
            SetField(Text, "textShadow", Child<UnityEngine.UI.Image>("Shadow", textObj.transform));
            // The default style and the alternate speaker styles are created through reflection,
            // from the types the fields declare. Each type must have a parameterless constructor.
            FieldInfo styleField = typeof(TextDisplayer).GetField("defaultStyle", BindingFlags.Instance | BindingFlags.NonPublic);
            SetField(Text, "defaultStyle", Activator.CreateInstance(styleField.FieldType));
            Type listType = typeof(TextDisplayer).GetField("alternateSpeakerStyles", BindingFlags.Instance | BindingFlags.NonPublic).FieldType;
            SetField(Text, "alternateSpeakerStyles", Activator.CreateInstance(listType));
        }

        private void BuildBoard()
        {
            GameObject boardObj = Obj("Board", Table);
            Board = boardObj.AddComponent<BoardManager3D>();
            for (int i = 0; i < 4; i++)
            {
                // Columns sit at x = -2.4 + 1.6·i, which gives -2.4, -0.8, 0.8 and 2.4. Rows are
                // at z = -1.5 for the player, 0.6 for the opponent and 2.7 for the queue.
                PlayerSlots.Add(MakeSlot("PlayerSlot" + i, boardObj.transform, new Vector3(-2.4f + i * 1.6f, 0f, -1.5f), i, true));
                OpponentSlots.Add(MakeSlot("OpponentSlot" + i, boardObj.transform, new Vector3(-2.4f + i * 1.6f, 0f, 0.6f), i, false));
                GameObject queue = Obj("QueueSlot" + i, boardObj.transform, new Vector3(-2.4f + i * 1.6f, 0f, 2.7f));
                queue.AddComponent<BoxCollider>();
                Obj("Quad", queue.transform).AddComponent<MeshRenderer>();
                HighlightedInteractable queueSlot = queue.AddComponent<HighlightedInteractable>();
                // The queue object has no renderer of its own, so GetComponentInChildren finds the
                // Quad's renderer and uses it for highlighting.
                SetField(queueSlot, "highlightRenderers", new List<Renderer> { queue.GetComponentInChildren<MeshRenderer>() });
                QueueSlots.Add(queueSlot);
            }
            SetField(Board, "playerSlots", PlayerSlots);
            SetField(Board, "opponentSlots", OpponentSlots);
            SetField(Board, "opponentQueueSlots", QueueSlots);

            // The bell is left unparented, at the left end of the player row.
            GameObject bellObj = Obj("CombatBell", null, new Vector3(-4f, 0f, -1.5f));
            bellObj.AddComponent<BoxCollider>();
            Obj("BellModel", bellObj.transform).AddComponent<Animator>();
            Bell = bellObj.AddComponent<CombatBell3D>();
            SetField(Board, "bell", Bell);
            SetField(Board, "cardNearBoardParent", Obj("CardNearBoard").transform);
        }

        private static CardSlot MakeSlot(string name, Transform parent, Vector3 pos, int index, bool playerSlot)
        {
            GameObject slotObj = Obj(name, parent, pos);
            slotObj.AddComponent<BoxCollider>();
            GameObject quad = Obj("Quad", slotObj.transform);
            // The quad is turned 90 degrees around x so that it lies flat on the table.
            quad.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            MeshRenderer renderer = quad.AddComponent<MeshRenderer>();
            CardSlot slot = slotObj.AddComponent<CardSlot>();
            SetField(slot, "highlightRenderers", new List<Renderer> { renderer });
            // The index and side are set through SetField, and they give the slot its Index and
            // the side it belongs to.
            SetField(slot, "index", index);
            SetField(slot, "isPlayerSlot", playerSlot);
            return slot;
        }

        private void BuildHand()
        {
            GameObject handObj = Obj("PlayerHand");
            // The hand starts at PlayerHand3D.DEFAULT_HAND_POS. Its cards, model chooser and
            // above-hand marker are all children of it.
            handObj.transform.position = PlayerHand3D.DEFAULT_HAND_POS;
            handObj.AddComponent<Animator>();
            HandModelChooser chooser = Child<HandModelChooser>("HandModels", handObj.transform);
            GameObject model = Obj("HandModel", chooser.transform);
            model.AddComponent<Animator>();
            SetField(chooser, "handModels", new List<GameObject> { model });
            Hand = handObj.AddComponent<PlayerHand3D>();
            SetField(Hand, "anim", handObj.GetComponent<Animator>());
            SetField(Hand, "modelChooser", chooser);
            SetField(Hand, "cardsParent", Obj("Cards", handObj.transform).transform);
            SetField(Hand, "cardAboveHandMarker", Obj("AboveHandMarker", handObj.transform, new Vector3(0f, 2f, 0f)).transform);
        }

        private void BuildPiles()
        {
            GameObject pilesObj = Obj("CardDrawPiles");
            // The Grimora scene's table holds her piles (Skeleton side deck) instead of Part 1's.
            if (SaveManager.SaveFile.IsGrimora)
            {
                Piles = pilesObj.AddComponent<GrimoraCardDrawPiles>();
            }
            else if (SaveManager.SaveFile.IsPart3)
            {
                Piles = pilesObj.AddComponent<Part3CardDrawPiles>();
            }
            else
            {
                Piles = pilesObj.AddComponent<Part1CardDrawPiles>();
            }
            Pile = MakePile("Pile", pilesObj.transform, new Vector3(4f, 0f, -1.5f));
            // The main pile creates its own card-back prefab. The side pile reuses it, read back
            // from the pile's field.
            GameObject cardBackPrefab = Get<GameObject>(Pile, "cardbackPrefab");
            SidePile = MakePile("SidePile", pilesObj.transform, new Vector3(5.5f, 0f, -1.5f), cardBackPrefab);
            SetField(Piles, "pile", Pile);
            SetField(Piles, "sidePile", SidePile);
            GameObject squirrel = Obj("SquirrelFigurine", SidePile.transform);
            GameObject bee = Obj("BeeFigurine", SidePile.transform);
            // The two figurines, squirrel and bee, are paired in order with two entries of the
            // same card back.
            if (Piles is Part1CardDrawPiles)
            {
                SetField(Piles, "sidePileFigurineObjects", new List<GameObject> { squirrel, bee });
                SetField(Piles, "sidePileCardBacks", new List<GameObject> { cardBackPrefab, cardBackPrefab });
            }
        }

        /// <summary>
        /// A card pile; without a card back prefab it makes its own.
        /// </summary>
        public static CardPile MakePile(string name, Transform parent, Vector3 pos, GameObject cardBackPrefab = null)
        {
            if (cardBackPrefab == null)
            {
                GameObject cardBack = Obj("CardBack");
                cardBack.AddComponent<Animator>();
                cardBack.AddComponent<MeshRenderer>();
                cardBackPrefab = EngineHost.MakePrefab(cardBack);
            }
            GameObject pileObj = Obj(name, parent, pos);
            // The pile's only collider is its draw collider, and clicking it draws.
            BoxCollider collider = pileObj.AddComponent<BoxCollider>();
            CardPile pile = pileObj.AddComponent<CardPile>();
            SetField(pile, "cardbackPrefab", cardBackPrefab);
            SetField(pile, "shadow", Obj("Shadow", pileObj.transform));
            SetField(pile, "drawSoundEvent", new AudioKeyframeEvents.KeyframeEvent { id = "draw", soundId = "card_draw" });
            SetField(pile, "tapSoundEvent", new AudioKeyframeEvents.KeyframeEvent { id = "tap", soundId = "card_tap" });
            SetField(pile, "drawCollider", collider);
            return pile;
        }

        private void BuildResources()
        {
            GameObject resObj = Obj("ResourcesManager");
            if (SaveManager.SaveFile.IsPart3)
            {
                // Part 3 saves use the drone and return early, so no bone token or pile markers
                // are made for them.
                Resources = resObj.AddComponent<Part3ResourcesManager>();
                BuildResourceDrone();
                return;
            }
            Resources = resObj.AddComponent<Part1ResourcesManager>();
            GameObject token = Obj("BoneToken");
            token.AddComponent<BoxCollider>();
            token.AddComponent<Rigidbody>();
            token.AddComponent<BoneTokenInteractable>();
            SetField(Resources, "boneTokenPrefab", EngineHost.MakePrefab(token));
            // The three bone pile markers sit 0.3 apart along x, at 0, 0.3 and 0.6.
            SetField(Resources, "pileMarkers", new Transform[]
            {
                Obj("PileMarker0", resObj.transform).transform,
                Obj("PileMarker1", resObj.transform, new Vector3(0.3f, 0f, 0f)).transform,
                Obj("PileMarker2", resObj.transform, new Vector3(0.6f, 0f, 0f)).transform
            });
            SetField(Resources, "boneTokenArea", Obj("BoneTokenArea", resObj.transform).transform);
        }

        private void BuildLife()
        {
            GameObject lifeObj = Obj("LifeManager");
            Life = lifeObj.AddComponent<LifeManager>();
            GameObject scalesObj = Obj("Scales", null, new Vector3(-3.5f, 0f, 1.5f));
            scalesObj.AddComponent<Animator>();
            Transform rotator = Obj("Rotator", scalesObj.transform).transform;
            // The two sides sit 0.5 to the left and right under one rotator. Each has a drop
            // marker 1 above it.
            Transform playerSide = Obj("PlayerSide", rotator, new Vector3(-0.5f, 0f, 0f)).transform;
            Obj("DropMarker", playerSide, new Vector3(0f, 1f, 0f));
            Transform opponentSide = Obj("OpponentSide", rotator, new Vector3(0.5f, 0f, 0f)).transform;
            Obj("DropMarker", opponentSide, new Vector3(0f, 1f, 0f));
            GameObject highlight = Obj("Highlight", scalesObj.transform);
            highlight.AddComponent<BoxCollider>();
            HighlightedInteractable interactable = highlight.AddComponent<HighlightedInteractable>();
            // Part 3 saves build their own scales on this object. Others get Part1Scales, and the
            // shared fields below are filled for both.
            Scales = SaveManager.SaveFile.IsPart3 ? MakePart3Scales(scalesObj) : scalesObj.AddComponent<Part1Scales>();
            SetField(Scales, "anim", scalesObj.GetComponent<Animator>());
            SetField(Scales, "rotator", rotator);
            SetField(Scales, "playerSide", playerSide);
            SetField(Scales, "opponentSide", opponentSide);
            SetField(Scales, "highlightedInteractable", interactable);
            // Only Part 1 scales get the eyelids and arrow.
            if (Scales is Part1Scales)
            {
                SetField(Scales, "upperEyelid", Obj("UpperEyelid", scalesObj.transform).transform);
                SetField(Scales, "lowerEyelid", Obj("LowerEyelid", scalesObj.transform).transform);
                SetField(Scales, "arrow", Obj("Arrow", scalesObj.transform).transform);
            }
            // The life manager reaches the scales only through this field.
            SetField(Life, "scales", Scales);
        }
    }
}
