using System;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Tests.Bosses;
using UnityEngine;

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
        public static readonly string[] NODE_PREFABS =
        {
            "Empty", "CardBattle", "TotemBattle", "BossBattle", "CardChoiceRandom", "CardChoiceCost", "CardChoiceTribe",
            "CardChoiceDeathcard", "BoulderChoice", "BuildTotem", "BuyPelts",
            "CardMerge", "CardRemove", "CardStatBoost", "DeckTrial", "DuplicateMerge", "GainConsumables", "TradePelts"
        };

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

        public static TableScene Build(Action<TableScene> extra = null)
        {
            TableScene s = new TableScene();
            s.Table = BossTable.Build(t =>
            {
                s.Table = t;
                s.Battle = t.Scene;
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

        public MapNode NodeAt(int gridY, int gridX)
        {
            return Nodes.nodes.Find(n => n.Data.gridY == gridY && n.Data.gridX == gridX);
        }

        internal static GameObject Obj(string name, Transform parent = null, Vector3 localPos = default(Vector3))
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = localPos;
            return go;
        }

        internal static T Child<T>(string name, Transform parent, Vector3 localPos = default(Vector3)) where T : Component
        {
            return Obj(name, parent, localPos).AddComponent<T>();
        }

        internal static void Set(object target, string field, object value)
        {
            BattleScene.SetField(target, field, value);
        }

        private void BuildPrefabs()
        {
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
            SelectableCardPrefab = EngineHost.MakePrefab(MakeSelectableCard("SelectableCard"));
            GameObject endPath = Obj("EndNodePath");
            endPath.AddComponent<MeshRenderer>();
            UnityEngine.Resources.Register("Prefabs/Map/EndNodePath", endPath);
        }

        private void BuildRoom()
        {
            GameObject room = Obj("ExplorableArea");
            ExplorableAreaManager area = room.AddComponent<ExplorableAreaManager>();
            Set(area, "handLight", Child<Light>("HandLight", room.transform));
            Set(area, "hangingLight", Child<Light>("HangingLight", room.transform));
            Set(area, "hangingCardsLight", Child<Light>("HangingCardsLight", room.transform));

            TableVisualEffectsManager tableFx = UnityEngine.Object.FindObjectOfType<TableVisualEffectsManager>();
            Set(tableFx, "table", Obj("Table").transform);
            Set(tableFx, "dustParticles", Child<ParticleSystem>("Dust", tableFx.transform));

            GameObject bookObj = Obj("RuleBookController");
            RuleBookController book = bookObj.AddComponent<RuleBookController>();
            Set(book, "rigParent", Obj("Rig", bookObj.transform));
            Set(book, "bookAnim", Child<Animator>("Book", bookObj.transform));
            RuleBookInfo info = ScriptableObject.CreateInstance<RuleBookInfo>();
            info.pageRanges = new List<PageRangeInfo>();
            Set(book, "bookInfo", info);
            Set(Obj("TableRuleBook").AddComponent<TableRuleBook>(), "anim", Child<Animator>("Anim", bookObj.transform));
        }

        private void BuildMap()
        {
            GameObject mapObj = Obj("PaperMap", null, new Vector3(0f, 0f, 0.5f));
            Animator anim = mapObj.AddComponent<Animator>();
            Transform dynamic = Obj("DynamicElements", mapObj.transform).transform;
            Reader = mapObj.AddComponent<PaperMapDataReader>();
            Set(Reader, "nodesParent", Obj("Nodes", dynamic).transform);
            Set(Reader, "sceneryParent", Obj("Scenery", dynamic).transform);
            Map = mapObj.AddComponent<PaperGameMap>();
            Set(Map, "scrollRenderer", Child<MeshRenderer>("Scroll", mapObj.transform));
            Set(Map, "dynamicElementsParent", dynamic);
            Set(Map, "mapAnim", anim);
            GameObject manager = Obj("MapNodeManager", mapObj.transform);
            manager.AddComponent<GamepadGridControl>();
            Nodes = manager.AddComponent<MapNodeManager>();

            GameObject markerObj = Obj("PlayerMarker", mapObj.transform);
            Animator markerAnim = Child<Animator>("Figurine", markerObj.transform);
            Marker = markerObj.AddComponent<PlayerMarker>();
            Set(Marker, "anim", markerAnim);
        }

        private void BuildFlow()
        {
            GameObject flowObj = Obj("GameFlowManager");
            flowObj.AddComponent<RunIntroSequencer>();
            Flow = flowObj.AddComponent<Part1GameFlowManager>();
            Handler = Obj("SpecialNodeHandler").AddComponent<SpecialNodeHandler>();
            DeckPile = MakePile("DeckPile", Handler.transform, new Vector3(4f, 0f, -1f));

            GameObject choicesObj = Obj("CardChoices", Handler.transform);
            CardChoices = choicesObj.AddComponent<CardSingleChoicesSequencer>();
            Set(CardChoices, "choiceGenerator", choicesObj.AddComponent<Part1CardChoiceGenerator>());
            Set(CardChoices, "deckPile", DeckPile);
            Set(CardChoices, "selectableCardPrefab", SelectableCardPrefab);
            Set(Handler, "cardChoiceSequencer", CardChoices);
        }

        /// <summary>
        /// Starts a node's event as arriving at its map node does.
        /// </summary>
        public void StartNode(NodeData node)
        {
            Flow.TransitionToGameState(node is CardBattleNodeData ? GameState.CardBattle : GameState.SpecialCardSequence, node);
        }

        /// <summary>
        /// Runs until the event has handed back to the map and the map is unrolled.
        /// </summary>
        public bool RunUntilBackOnMap(int maxFrames = 3000)
        {
            EngineHost.RunFrame();
            return EngineHost.RunUntil(() => Flow.CurrentGameState == GameState.Map && !Flow.Transitioning && Map.FullyUnrolled, maxFrames);
        }

        private static CardPile MakePile(string name, Transform parent, Vector3 pos)
        {
            GameObject pileObj = Obj(name, parent, pos);
            BoxCollider collider = pileObj.AddComponent<BoxCollider>();
            CardPile pile = pileObj.AddComponent<CardPile>();
            GameObject cardBack = Obj("CardBack");
            cardBack.AddComponent<Animator>();
            cardBack.AddComponent<MeshRenderer>();
            Set(pile, "cardbackPrefab", EngineHost.MakePrefab(cardBack));
            Set(pile, "shadow", Obj("Shadow", pileObj.transform));
            Set(pile, "drawSoundEvent", new AudioKeyframeEvents.KeyframeEvent { id = "draw", soundId = "card_draw" });
            Set(pile, "tapSoundEvent", new AudioKeyframeEvents.KeyframeEvent { id = "tap", soundId = "card_tap" });
            Set(pile, "drawCollider", collider);
            return pile;
        }

        private static GameObject MakeSelectableCard(string name)
        {
            GameObject card = Obj(name);
            card.AddComponent<BoxCollider>();
            SelectableCard selectable = card.AddComponent<SelectableCard>();
            GameObject animObj = Obj("Anim", card.transform);
            animObj.AddComponent<Animator>();
            PaperCardAnimationController anim = animObj.AddComponent<PaperCardAnimationController>();
            Set(anim, "cardRenderer", Child<MeshRenderer>("CardBase", animObj.transform));
            Set(anim, "sacrificeMarker", Obj("SacrificeMarker", animObj.transform));
            Set(anim, "sacrificeHoverMarker", Obj("SacrificeHoverMarker", animObj.transform));
            Set(anim, "damageParticles", Child<ParticleSystem>("DamageParticles", animObj.transform));
            Set(anim, "deathParticles", Obj("DeathParticles", animObj.transform));
            Set(anim, "damageMarks", Child<MeshRenderer>("DamageMarks", animObj.transform));
            Set(anim, "dustParticles", Obj("DustParticles", animObj.transform));
            Set(anim, "bloodCostParticles", Obj("BloodCostParticles", animObj.transform));
            Set(anim, "fishHookMarker", Child<MeshRenderer>("FishHookMarker", animObj.transform));
            Set(selectable, "animationParent", animObj.transform);
            return card;
        }
    }
}
