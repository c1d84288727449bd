/*
 * Builds a Part 1 cabin table for tests out of plain GameObjects. Build runs inside
 * BossTable.Build's callback in a fixed order: prefabs are registered under Resources paths, then
 * the room, the paper map, the game flow with every special node sequencer, and last the caller's
 * extra step. Most wiring writes private fields through Set, so each component finds the objects
 * it reads. The static helpers drive frames and input: RunClickingThrough clicks through dialogue,
 * RunUntilBackOnMap waits for the map, and StartNode enters a node's event. One selectable card
 * prefab is cached statically and cleared at each build.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Tests.Bosses;
using UnityEngine;
using static Tests.Battle.BattleScene;

namespace Tests.Run
{
    /// <summary>
    /// The Part 1 cabin table as its scene holds it: the boss table (Tests.Bosses.BossTable: battle
    /// table, host, candles, UI and camera effects) plus
    /// the game flow manager, the paper map with its reader, node manager and player marker, the
    /// lights, rule book and the special node handler with its sequencers. Map node, path and
    /// scenery prefabs are registered under their Resources paths.
    /// </summary>
    public class TableScene
    {
        /// <summary>
        /// Each name here is registered as "Prefabs/Map/MapNodesPart1/MapNode_" plus the name. A
        /// node kind without an entry has no prefab at that path.
        /// </summary>
        public static readonly string[] NODE_PREFABS =
        {
            "Empty", "CardBattle", "TotemBattle", "BossBattle", "CardChoiceRandom", "CardChoiceCost", "CardChoiceTribe",
            "CardChoiceDeathcard", "BoulderChoice", "BuildTotem", "BuyPelts",
            "CardMerge", "CardRemove", "CardStatBoost", "DeckTrial", "DuplicateMerge", "GainConsumables", "TradePelts"
        };

        /// <summary>
        /// Table and Battle are set inside the build callback.
        /// </summary>
        public BossTable Table;
        public BattleScene Battle;
        public Part1GameFlowManager Flow;
        public PaperGameMap Map;
        public PaperMapDataReader Reader;
        public MapNodeManager Nodes;
        public PlayerMarker Marker;
        public SpecialNodeHandler Handler;
        public GameObject SelectableCardPrefab;
        public CardPile DeckPile;
        public CardSingleChoicesSequencer CardChoices;
        public BoulderChoiceSequencer Boulders;
        public BuyPeltsSequencer Trapper;
        public TradePeltsSequencer Trader;
        public BuildTotemSequencer Woodcarver;
        public DeckTrialSequencer Trial;
        public DuplicateMergeSequencer Merge;
        public RareCardChoicesSequencer RareChoices;
        public VictoryFeastSequencer Feast;
        public DeckReviewSequencer DeckReview;
        /// <summary>
        /// The deck review array is where laid-out deck cards appear. RunIntroTests counts its
        /// selectable cards against the deck.
        /// </summary>
        public SelectableCardArray DeckReviewArray;
        public Transform RareBox;
        public SelectCardPairFromDeckSlot MergeSlot;
        public SelectableCardArray PairArray;
        public ConfirmStoneButton ConfirmStone;
        public Transform TrialCards;
        /// <summary>
        /// Both lists are created empty so BuildWoodcarver can add three piece slots and four
        /// inventory slots.
        /// </summary>
        public List<SelectableItemSlot> PieceSlots = new List<SelectableItemSlot>();
        public List<SelectableItemSlot> InventorySlots = new List<SelectableItemSlot>();
        public SelectableItemSlot CompleteTotemSlot;
        public CardPile PurchasedPile;
        public CurrencyBowl Bowl;

        /// <summary>
        /// Table and Battle are assigned inside the callback as well as from the return value. That
        /// way they are already set for the build steps and for extra, which run before
        /// BossTable.Build returns.
        /// </summary>
        public static TableScene Build(Action<TableScene> extra = null)
        {
            TableScene s = new TableScene();
            s.Table = BossTable.Build(t =>
            {
                s.Table = t;
                s.Battle = t.Scene;
                // BuildPrefabs must run before BuildFlow because it sets SelectableCardPrefab.
                // AddChoices, the deck review array, the trapper, the woodcarver and the duplicate
                // merge copy that prefab into their fields, and would otherwise get null.
                s.BuildPrefabs();
                s.BuildRoom();
                s.BuildMap();
                s.BuildFlow();
                extra?.Invoke(s);
            });
            return s;
        }

        public void Click(Component target, int framesAfter = 2)
        {
            Battle.Click(target, framesAfter);
        }

        /// <summary>
        /// Returns null when no node has that grid position. Note that the row comes before the
        /// column.
        /// </summary>
        public MapNode NodeAt(int gridY, int gridX)
        {
            return Nodes.nodes.Find(n => n.Data.gridY == gridY && n.Data.gridX == gridX);
        }

        internal static void Set(object target, string field, object value)
        {
            BattleScene.SetField(target, field, value);
        }

        private void BuildPrefabs()
        {
            // Each node prefab gets a collider for clicks, a MapNode2D, and an icon child whose
            // AnimatingSprite is the node's only ink splatter.
            foreach (string kind in NODE_PREFABS)
            {
                GameObject node = Obj("MapNode_" + kind);
                node.AddComponent<BoxCollider>();
                MapNode2D mapNode = node.AddComponent<MapNode2D>();
                GameObject icon = Obj("Icon", node.transform);
                icon.AddComponent<SpriteRenderer>();
                AnimatingSprite splatter = icon.AddComponent<AnimatingSprite>();
                Set(mapNode, "inkSplatters", new List<AnimatingSprite> { splatter });
                UnityEngine.Resources.Register("Prefabs/Map/MapNodesPart1/MapNode_" + kind, node);
            }
            GameObject path = Obj("PathSegment");
            path.AddComponent<PathSegment>();
            Child<MeshRenderer>("Line", path.transform);
            UnityEngine.Resources.Register("Prefabs/Map/PathSegment", path);
            // Clearing the cache makes SelectableCardTemplate build a new prefab for this table
            // instead of returning one from an earlier build.
            selectableCardTemplate = null;
            SelectableCardPrefab = SelectableCardTemplate();
            GameObject tree = Obj("Tree");
            tree.AddComponent<MeshRenderer>();
            tree.AddComponent<MapElement>();
            // Unlike the node and path objects, the tree is turned into a prefab with MakePrefab
            // before it is registered.
            UnityEngine.Resources.Register(SceneryData.PREFABS_ROOT + "Tree", EngineHost.MakePrefab(tree));
            GameObject endPath = Obj("EndNodePath");
            endPath.AddComponent<MeshRenderer>();
            UnityEngine.Resources.Register("Prefabs/Map/EndNodePath", endPath);
        }

        /// <summary>
        /// The screen colour fade among the UI's screen effects (the battle scene's UI has none).
        /// </summary>
        public static void EnsureScreenColor()
        {
            ScreenEffectsLayer effects = UnityEngine.Object.FindObjectOfType<UIManager>().GetComponentInChildren<ScreenEffectsLayer>();
            // Adds the effect only if the screen effects layer has none, so repeated calls leave a
            // single colour effect.
            if (effects.GetEffect<ScreenColorEffect>() == null)
            {
                ScreenColorEffect color = Child<ScreenColorEffect>("Color", effects.transform);
                Set(color, "colorRenderer", color.gameObject.AddComponent<SpriteRenderer>());
            }
        }

        /// <summary>
        /// The rule book the player opens and its copy lying on the table.
        /// </summary>
        public static void BuildRuleBook()
        {
            // Returns early if a controller already exists, so a scene holds one rule book
            // whatever builds it.
            if (UnityEngine.Object.FindObjectOfType<RuleBookController>() != null)
            {
                return;
            }
            GameObject bookObj = Obj("RuleBookController");
            RuleBookController book = bookObj.AddComponent<RuleBookController>();
            Set(book, "rigParent", Obj("Rig", bookObj.transform));
            Set(book, "bookAnim", Child<Animator>("Book", bookObj.transform));
            RuleBookInfo info = ScriptableObject.CreateInstance<RuleBookInfo>();
            // The rule book info starts with an empty list of page ranges.
            info.pageRanges = new List<PageRangeInfo>();
            Set(book, "bookInfo", info);
            // The table's copy of the rule book animates through an Animator placed under the
            // controller's object.
            Set(Obj("TableRuleBook").AddComponent<TableRuleBook>(), "anim", Child<Animator>("Anim", bookObj.transform));
        }

        private void BuildRoom()
        {
            EnsureScreenColor();

            GameObject room = Obj("ExplorableArea");
            ExplorableAreaManager area = room.AddComponent<ExplorableAreaManager>();
            Set(area, "handLight", Child<Light>("HandLight", room.transform));
            Set(area, "hangingLight", Child<Light>("HangingLight", room.transform));
            Set(area, "hangingCardsLight", Child<Light>("HangingCardsLight", room.transform));

            // Reuses the table effects manager the boss table already holds, adding the table
            // transform and dust particles it reads.
            TableVisualEffectsManager tableFx = UnityEngine.Object.FindObjectOfType<TableVisualEffectsManager>();
            Set(tableFx, "table", Obj("Table").transform);
            Set(tableFx, "dustParticles", Child<ParticleSystem>("Dust", tableFx.transform));

            BuildRuleBook();
        }

        private void BuildMap()
        {
            // The map starts at z 0.5. RunIntroTests expects it at -6.75 during deck review and
            // back at its DefaultPosition z afterwards.
            GameObject mapObj = Obj("PaperMap", null, new Vector3(0f, 0f, 0.5f));
            Animator anim = mapObj.AddComponent<Animator>();
            Transform dynamic = Obj("DynamicElements", mapObj.transform).transform;
            Reader = mapObj.AddComponent<PaperMapDataReader>();
            // Nodes and paths sit on the paper itself; only the scenery is a dynamic element.
            Set(Reader, "nodesParent", Obj("Nodes", mapObj.transform).transform);
            Set(Reader, "sceneryParent", Obj("Scenery", dynamic).transform);
            Map = mapObj.AddComponent<PaperGameMap>();
            Set(Map, "scrollRenderer", Child<MeshRenderer>("Scroll", mapObj.transform));
            Set(Map, "dynamicElementsParent", dynamic);
            Set(Map, "mapAnim", anim);
            GameObject manager = Obj("MapNodeManager", mapObj.transform);
            // The gamepad grid control sits on the same object as the node manager.
            manager.AddComponent<GamepadGridControl>();
            Nodes = manager.AddComponent<MapNodeManager>();

            GameObject markerObj = Obj("PlayerMarker", mapObj.transform);
            // The marker's Animator is on a "Figurine" child, not on the marker itself.
            Animator markerAnim = Child<Animator>("Figurine", markerObj.transform);
            Marker = markerObj.AddComponent<PlayerMarker>();
            Set(Marker, "anim", markerAnim);
        }

        private void BuildFlow()
        {
            GameObject flowObj = Obj("GameFlowManager");
            // The run intro sequencer shares its object with the flow manager.
            flowObj.AddComponent<RunIntroSequencer>();
            Flow = flowObj.AddComponent<Part1GameFlowManager>();
            Handler = Obj("SpecialNodeHandler").AddComponent<SpecialNodeHandler>();
            // This one deck pile at (4, 0, -1) is handed to every sequencer made by AddChoices and
            // to the trapper.
            DeckPile = MakePile("DeckPile", Handler.transform, new Vector3(4f, 0f, -1f));

            CardChoices = AddChoices<CardSingleChoicesSequencer>("cardChoiceSequencer");
            // The card choice generator is added to the sequencer's own object.
            Set(CardChoices, "choiceGenerator", CardChoices.gameObject.AddComponent<Part1CardChoiceGenerator>());
            Boulders = AddChoices<BoulderChoiceSequencer>("boulderChoiceSequencer");

            Trader = AddChoices<TradePeltsSequencer>("tradePeltsSequencer");
            Set(Trader, "tradeCrates", Prop("TradeCrates", Trader.transform));

            // BuildWoodcarver needs Handler, which is made above.
            BuildWoodcarver();

            Trial = AddChoices<DeckTrialSequencer>("deckTrialSequencer");
            GameObject cave = Obj("CaveEntrance", Trial.transform);
            cave.SetActive(false);
            Set(Trial, "caveEntranceAnim", cave.AddComponent<Animator>());
            Set(Trial, "caveLight", Child<Light>("CaveLight", Trial.transform));
            // A blank Texture2D fills the snake eye texture field.
            Set(Trial, "snakeEyeTexture", new Texture2D());
            TrialCards = Obj("TrialCards", Trial.transform).transform;
            Set(Trial, "trialCardsAnchor", TrialCards);
            // Drawn cards sit 2 units towards the player and the selected trial marker 3 units to
            // the left.
            Set(Trial, "drawnCardsAnchor", Obj("DrawnCards", Trial.transform, new Vector3(0f, 0f, -2f)).transform);
            Set(Trial, "selectedTrialMarker", Obj("SelectedTrial", Trial.transform, new Vector3(-3f, 0f, 0f)).transform);

            BuildDuplicateMerge();

            GameObject feastObj = Obj("VictoryFeast", Handler.transform);
            Feast = feastObj.AddComponent<VictoryFeastSequencer>();
            Set(Feast, "candleFlame", Child<Animator>("CandleFlame", feastObj.transform));
            Set(Feast, "feastParent", Prop("Feast", feastObj.transform));
            Set(Handler, "victoryFeastSequencer", Feast);
            // The feast is wired to the handler before the camera rig is ensured.
            BuildCameraRig();

            // The deck review object is placed 5 units above the table origin.
            GameObject reviewObj = Obj("DeckReview", null, new Vector3(0f, 5f, 0f));
            DeckReview = reviewObj.AddComponent<DeckReviewSequencer>();
            DeckReviewArray = reviewObj.AddComponent<SelectableCardArray>();
            Set(DeckReviewArray, "selectableCardPrefab", SelectableCardPrefab);
            Set(DeckReview, "cardArray", DeckReviewArray);

            RareChoices = AddChoices<RareCardChoicesSequencer>("rareCardChoiceSequencer");
            Set(RareChoices, "choiceGenerator", RareChoices.gameObject.AddComponent<Part1RareChoiceGenerator>());
            // One empty row is added before the grid is handed to the rare choice sequencer.
            GamepadGridControl grid = RareChoices.gameObject.AddComponent<GamepadGridControl>();
            grid.Rows.Add(new GamepadGridControl.Row());
            Set(RareChoices, "gamepadGrid", grid);
            // RareBox is a hidden prop that holds the dealt rare cards. RareChoiceTests searches
            // it for clickable cards.
            RareBox = Prop("RareBox", RareChoices.transform).transform;
            Set(RareChoices, "box", RareBox);

            GameObject bowlObj = Obj("CurrencyBowl", null, new Vector3(0f, 0f, -10f));
            Bowl = bowlObj.AddComponent<CurrencyBowl>();

            GameObject trapperObj = Obj("BuyPelts", Handler.transform);
            Trapper = trapperObj.AddComponent<BuyPeltsSequencer>();
            // Pelts bought at the trapper go to their own pile at (2.5, 0, -1), separate from the
            // shared deck pile.
            PurchasedPile = MakePile("PurchasedPile", trapperObj.transform, new Vector3(2.5f, 0f, -1f));
            Set(Trapper, "deckPile", DeckPile);
            Set(Trapper, "purchasedPile", PurchasedPile);
            Set(Trapper, "weightsBlocker", Obj("WeightsBlocker", trapperObj.transform));
            Set(Trapper, "trap", Prop("Trap", trapperObj.transform));
            Set(Trapper, "knife", Prop("Knife", trapperObj.transform));
            Set(Trapper, "weightOrganizeAnchor", Obj("WeightAnchor", trapperObj.transform).transform);
            Set(Trapper, "selectableCardPrefab", SelectableCardPrefab);
            GameObject pricetag = Obj("Pricetag");
            Child<MeshRenderer>("Tag", pricetag.transform);
            Set(Trapper, "pricetagPrefab", EngineHost.MakePrefab(pricetag));
            // Each of the twenty entries is its own blank Texture2D.
            Texture[] prices = new Texture[20];
            for (int i = 0; i < prices.Length; i++)
            {
                prices[i] = new Texture2D();
            }
            Set(Trapper, "pricetagTextures", prices);
            Set(Handler, "buyPeltsSequencer", Trapper);
        }

        private void BuildWoodcarver()
        {
            foreach (Tribe tribe in new[] { Tribe.Bird, Tribe.Canine, Tribe.Hooved, Tribe.Insect, Tribe.Reptile, Tribe.Squirrel })
            {
                // Registers a top piece for each of the six tribes listed.
                UnityEngine.Resources.Register("Prefabs/Items/TotemPieces/TotemTop_" + tribe, TotemPiece("TotemTop_" + tribe));
            }
            // The enum value's name makes the path end in "TotemBottom_CardGainAbility", matching
            // the piece's object name.
            UnityEngine.Resources.Register("Prefabs/Items/TotemPieces/TotemBottom_" + TotemEffect.CardGainAbility, TotemPiece("TotemBottom_CardGainAbility"));
            GameObject totem = Obj("CompositeTotem");
            totem.AddComponent<Animator>();
            Totem totemItem = totem.AddComponent<Totem>();
            Set(totemItem, "topPieceParent", Obj("Top", totem.transform).transform);
            Set(totemItem, "bottomPieceParent", Obj("Bottom", totem.transform).transform);
            UnityEngine.Resources.Register("Prefabs/Items/CompositeTotem", totem);

            GameObject carverObj = Obj("BuildTotem", Handler.transform);
            for (int i = 0; i < 3; i++)
            {
                // Piece slots sit at x -1.5, 0 and 1.5. Inventory slots sit at x -2 to 1 at z -2,
                // and the complete totem slot sits at z 1.5.
                PieceSlots.Add(ItemSlot("PieceSlot" + i, carverObj.transform, new Vector3(-1.5f + 1.5f * i, 0f, 0f)));
            }
            for (int i = 0; i < 4; i++)
            {
                InventorySlots.Add(ItemSlot("InventorySlot" + i, carverObj.transform, new Vector3(-2f + i, 0f, -2f)));
            }
            CompleteTotemSlot = ItemSlot("CompleteTotemSlot", carverObj.transform, new Vector3(0f, 0f, 1.5f));
            GameObject back = Obj("ReturnToInventory", carverObj.transform);
            // The return to inventory object gets a collider so its interactable can be clicked.
            back.AddComponent<BoxCollider>();
            Woodcarver = carverObj.AddComponent<BuildTotemSequencer>();
            Set(Woodcarver, "slots", PieceSlots);
            Set(Woodcarver, "slotsGamepadControl", carverObj.AddComponent<GamepadGridControl>());
            Set(Woodcarver, "inventorySlots", InventorySlots);
            Set(Woodcarver, "log", Prop("Log", carverObj.transform));
            Set(Woodcarver, "completeTotemSlot", CompleteTotemSlot);
            Set(Woodcarver, "selectableCardPrefab", SelectableCardPrefab);
            Set(Woodcarver, "returnToInventoryInteractable", back.AddComponent<MainInputInteractable>());
            Set(Handler, "buildTotemSequencer", Woodcarver);
        }

        /// <summary>
        /// The player's video camera with its voice-over player.
        /// </summary>
        private static void BuildCameraRig()
        {
            // Builds a rig only if the scene has none. The voice-over player is then added to
            // whichever rig is found, if it lacks one.
            VideoCameraRig rig = UnityEngine.Object.FindObjectOfType<VideoCameraRig>();
            if (rig == null)
            {
                GameObject obj = Obj("VideoCameraRig");
                rig = obj.AddComponent<VideoCameraRig>();
                Set(rig, "mainAnim", obj.AddComponent<Animator>());
                foreach (string parent in new[] { "recordingParent", "footagePlayerParent", "logoScreenParent", "batteryChargedScreenParent", "newMemoryCardScreenParent", "batteryUI" })
                {
                    Set(rig, parent, Obj(parent, obj.transform));
                }
                Set(rig, "footageMenu", Child<VideoFootageMenu>("FootageMenu", obj.transform));
                Set(rig, "chapterSelectMenu", Child<ChapterSelectMenu>("ChapterSelect", obj.transform));
            }
            if (rig.VOPlayer == null)
            {
                GameObject voObj = Obj("VoiceOver", rig.transform);
                VoiceOverPlayer vo = voObj.AddComponent<VoiceOverPlayer>();
                Set(vo, "subtitlesParent", Obj("Subtitles", voObj.transform));
                Set(vo, "subtitlesText", Child<TMPro.TextMeshProUGUI>("SubtitlesText", voObj.transform));
                Set(rig, "voiceOverPlayer", vo);
            }
        }

        private void BuildDuplicateMerge()
        {
            // Registers the shared card prefab under "Prefabs/Cards/SelectableCard" for code that
            // loads cards by that path.
            UnityEngine.Resources.Register("Prefabs/Cards/SelectableCard", SelectableCardPrefab);
            GameObject mask = Obj("MaskDoctor");
            Set(mask.AddComponent<DoctorMask>(), "eyes", Obj("Eyes", mask.transform));
            UnityEngine.Resources.Register("Prefabs/Opponents/Leshy/Masks/MaskDoctor", EngineHost.MakePrefab(mask));

            GameObject pairObj = Obj("SelectableCardPair");
            pairObj.AddComponent<BoxCollider>();
            SelectableCardPair pair = pairObj.AddComponent<SelectableCardPair>();
            // The pair's left and right cards are parented after being assigned. LeftCard and
            // RightCard are read back to parent them, with local transforms kept.
            Set(pair, "leftCard", MakeSelectableCard("LeftCard").GetComponent<SelectableCard>());
            Set(pair, "rightCard", MakeSelectableCard("RightCard").GetComponent<SelectableCard>());
            pair.LeftCard.transform.SetParent(pairObj.transform, false);
            pair.RightCard.transform.SetParent(pairObj.transform, false);

            GameObject mergeObj = Obj("DuplicateMerge", Handler.transform);
            Merge = mergeObj.AddComponent<DuplicateMergeSequencer>();
            // This pile at (3, 0, -1) is shared by the merge sequencer, its card choices and the
            // merge slot.
            CardPile pile = MakePile("MergePile", mergeObj.transform, new Vector3(3f, 0f, -1f));
            Set(Merge, "pile", pile);
            CardSingleChoicesSequencer choices = Obj("DuplicateChoices", mergeObj.transform).AddComponent<CardSingleChoicesSequencer>();
            Set(choices, "deckPile", pile);
            Set(choices, "selectableCardPrefab", SelectableCardPrefab);
            Set(Merge, "cardChoiceSequencer", choices);
            Set(Merge, "bloodParticles1", Child<ParticleSystem>("Blood1", mergeObj.transform));
            Set(Merge, "bloodParticles2", Child<ParticleSystem>("Blood2", mergeObj.transform));
            Set(Merge, "paperParticles", Child<ParticleSystem>("Paper", mergeObj.transform));
            Set(Merge, "largeMushroom", Mushroom("LargeMushroom", mergeObj.transform));
            Set(Merge, "mushrooms", new List<GameObject> { Mushroom("Mushroom0", mergeObj.transform), Mushroom("Mushroom1", mergeObj.transform) });
            Set(Merge, "slotMushrooms", new List<GameObject> { Mushroom("SlotMushroom", mergeObj.transform) });
            GameObject slotObj = Obj("MergeSlot", mergeObj.transform);
            slotObj.AddComponent<BoxCollider>();
            MergeSlot = slotObj.AddComponent<SelectCardPairFromDeckSlot>();
            PairArray = Obj("PairArray", mergeObj.transform, new Vector3(0f, 0f, 2f)).AddComponent<SelectableCardArray>();
            // The pair array makes its entries from a prefab of the card pair built above.
            Set(PairArray, "selectableCardPrefab", EngineHost.MakePrefab(pairObj));
            Set(MergeSlot, "cardSelector", PairArray);
            Set(MergeSlot, "pile", pile);
            Set(Merge, "selectionSlot", MergeSlot);
            GameObject stone = Obj("ConfirmStone", mergeObj.transform);
            stone.AddComponent<BoxCollider>();
            ConfirmStone = stone.AddComponent<ConfirmStoneButton>();
            Set(ConfirmStone, "anim", Child<Animator>("Model", stone.transform));
            Set(Merge, "confirmStone", ConfirmStone);
            Set(Handler, "duplicateMergeSequencer", Merge);
        }

        /// <summary>
        /// Mushrooms stand in the scene from the start (their animator hides them), as the clean
        /// up animates every one of them.
        /// </summary>
        private static GameObject Mushroom(string name, Transform parent)
        {
            // Each mushroom has its Animator on a "Model" child and a collider on itself.
            GameObject mushroom = Obj(name, parent);
            Child<Animator>("Model", mushroom.transform);
            mushroom.AddComponent<BoxCollider>();
            return mushroom;
        }

        /// <summary>
        /// Returns the slot component on a new object at the given local position, with a
        /// BoxCollider for clicks.
        /// </summary>
        internal static SelectableItemSlot ItemSlot(string name, Transform parent, Vector3 pos)
        {
            GameObject slot = Obj(name, parent, pos);
            slot.AddComponent<BoxCollider>();
            return slot.AddComponent<SelectableItemSlot>();
        }

        /// <summary>
        /// The piece's clickable part is the icon child, which holds the collider, the emissive
        /// renderer and an ability icon interactable.
        /// </summary>
        private static GameObject TotemPiece(string name)
        {
            GameObject piece = Obj(name);
            piece.AddComponent<Animator>();
            CompositeTotemPiece item = piece.AddComponent<CompositeTotemPiece>();
            GameObject icon = Obj("Icon", piece.transform);
            icon.AddComponent<BoxCollider>();
            Set(item, "emissiveRenderer", icon.AddComponent<MeshRenderer>());
            icon.AddComponent<AbilityIconInteractable>();
            return piece;
        }

        /// <summary>
        /// A hidden table prop with an animated model, as the trap and knife are.
        /// </summary>
        private static GameObject Prop(string name, Transform parent)
        {
            GameObject prop = Obj(name, parent);
            Child<Animator>("Model", prop.transform);
            prop.SetActive(false);
            return prop;
        }

        /// <summary>
        /// A sequencer object under the handler, with the deck pile and card prefab that card
        /// choice sequencers share, set in the handler's field.
        /// </summary>
        private T AddChoices<T>(string handlerField) where T : CardChoicesSequencer
        {
            // The sequencer's object is named after its type and placed under the handler.
            T sequencer = Obj(typeof(T).Name, Handler.transform).AddComponent<T>();
            Set(sequencer, "deckPile", DeckPile);
            Set(sequencer, "selectableCardPrefab", SelectableCardPrefab);
            Set(Handler, handlerField, sequencer);
            return sequencer;
        }

        /// <summary>
        /// Runs frames, pressing Select every few frames so lines that wait for input go on,
        /// until the condition holds.
        /// </summary>
        public static bool RunClickingThrough(Func<bool> condition, int maxFrames = 3000)
        {
            // Clears any pointer target left by an earlier manual click before BossTable's loop
            // runs.
            Physics.PointerHit = null;
            return BossTable.RunClickingThrough(condition, maxFrames);
        }

        public static List<SelectableCard> EnabledCards(Component parent)
        {
            // Keeps only the enabled cards among those under parent.
            return new List<SelectableCard>(parent.GetComponentsInChildren<SelectableCard>()).FindAll(c => c.Enabled);
        }

        /// <summary>
        /// Starts a node's event as arriving at its map node does.
        /// </summary>
        public void StartNode(NodeData node)
        {
            // A card battle node enters the CardBattle state. Every other node enters
            // SpecialCardSequence, and the node data is passed along.
            Flow.TransitionToGameState(node is CardBattleNodeData ? GameState.CardBattle : GameState.SpecialCardSequence, node);
        }

        /// <summary>
        /// Runs until the event has handed back to the map and the map is unrolled.
        /// </summary>
        public bool RunUntilBackOnMap(int maxFrames = 3000)
        {
            // One frame always runs before the condition is checked. The result is true only if
            // the flow reaches the map, is not transitioning and the map is fully unrolled within
            // maxFrames.
            EngineHost.RunFrame();
            return EngineHost.RunUntil(() => Flow.CurrentGameState == GameState.Map && !Flow.Transitioning && Map.FullyUnrolled, maxFrames);
        }

        /// <summary>
        /// This static cache is shared by every build; BuildPrefabs clears it.
        /// </summary>
        private static GameObject selectableCardTemplate;

        /// <summary>
        /// A selectable card prefab as the table's sequencers use it (made once per engine reset).
        /// </summary>
        public static GameObject SelectableCardTemplate()
        {
            if (selectableCardTemplate == null)
            {
                // Built on first use after the cache is empty, then returned on every later call.
                selectableCardTemplate = EngineHost.MakePrefab(MakeSelectableCard("SelectableCard"));
            }
            return selectableCardTemplate;
        }
    }
}
