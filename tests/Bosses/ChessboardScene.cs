/*
 * Builds a test copy of the finale crypt and its chessboard map, and exposes the wired components
 * as public fields so tests can drive and inspect them. Load passes BattleScene.BuildScene a
 * callback that runs BuildRoom, BuildBoard and BuildFlow in that order on the scene it receives.
 * BuildRoom wires the lights, fog, camera effects and the clickable hand of the figure across the
 * table, then calls BuildEnding for what a lost battle needs. BuildBoard lays out the squares at
 * world (x, 0, -y) and places each piece through Piece, which takes position and grid fields from
 * the same x and y. Private fields on game components are filled by name through Set.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using static Tests.Battle.BattleScene;

namespace Tests.Bosses
{
    /// <summary>
    /// The finale crypt ("finale_grimora") with its chessboard map on the table: an 8 x 8 grid of
    /// squares, the player's piece, two enemy pieces (goals (3,4) and (5,4)), a chest and a
    /// blocker, the Grimora game flow manager, the figure across the table and the battle table
    /// the enemy pieces' battles are played on.
    /// </summary>
    public class ChessboardScene
    {
        /// <summary>
        /// Side length of the grid. BuildBoard allocates Grid.zones as SIZE by SIZE, so valid
        /// Square arguments run from 0 to 7 on each axis.
        /// </summary>
        public const int SIZE = 8;

        public BattleScene Scene;
        public GrimoraGameFlowManager Flow;
        public ChessboardMap Map;
        public ChessboardNavGrid Grid;
        public MapNodeManager Nodes;
        public ChessboardPlayerMarker Marker;
        public ChessboardEnemyManager Enemies;
        /// <summary>
        /// Filled in BuildBoard as Enemy0 then Enemy1. Index 0 is the piece starting at (1,2) and
        /// index 1 the piece starting at (6,1), and tests index into the list by these positions.
        /// </summary>
        public List<ChessboardEnemyPiece> EnemyPieces = new List<ChessboardEnemyPiece>();
        public ChessboardChestPiece Chest;
        public ChessboardBlockerPiece Blocker;
        public CameraEffects CameraFx;
        public GameObject Fog;
        public GameObject FogPlane;
        public HighlightedInteractable GrimoraHand;
        public GameObject Terminal;

        /// <summary>
        /// Square (x, y); north is -y, east is +x.
        /// </summary>
        public ChessboardMapNode Square(int x, int y)
        {
            // Looks up the NavigationZone at zones[x, y] and returns the ChessboardMapNode on the
            // same object. Arguments outside 0..SIZE-1 throw from the array index.
            return Grid.zones[x, y].GetComponent<ChessboardMapNode>();
        }

        /// <summary>
        /// Loads the crypt scene. Pieces: enemies (1,2) and (6,1), chest (2,6), blocker (0,5).
        /// </summary>
        public static ChessboardScene Load()
        {
            // c exists before the callback runs so the callback can fill its fields.
            ChessboardScene c = new ChessboardScene();
            c.Scene = BattleScene.BuildScene("finale_grimora", s =>
            {
                // Scene is also assigned here, because BuildRoom reads Scene.Views and BuildEnding
                // reads Scene.Spawner. If the callback runs inside BuildScene, the outer
                // assignment has not happened yet and Scene would still be null without this line.
                c.Scene = s;
                c.BuildRoom();
                c.BuildBoard();
                // The flow manager is added last, after the map, grid, pieces and enemy manager
                // already exist.
                c.BuildFlow();
            });
            return c;
        }

        private static void Set(object target, string field, object value)
        {
            // Writes a field by name through BattleScene.SetField. Used for the private fields of
            // game components.
            BattleScene.SetField(target, field, value);
        }

        private void BuildRoom()
        {
            BossTable.BuildUI();
            GameObject crypt = Obj("Crypt");
            CryptManager manager = crypt.AddComponent<CryptManager>();
            Set(manager, "handLight", Child<Light>("HandLight", crypt.transform));
            Set(manager, "hangingLight", Child<Light>("HangingLight", crypt.transform));
            Set(manager, "hangingCardsLight", Child<Light>("HangingCardsLight", crypt.transform));

            // Finds the table effects manager already in the scene and gives it a dust particle
            // child and a fog plane. The plane starts inactive, and tests read FogPlane.activeSelf
            // to see whether the map turned it on.
            TableVisualEffectsManager effects = Object.FindObjectOfType<TableVisualEffectsManager>();
            Set(effects, "dustParticles", Child<ParticleSystem>("Dust", effects.transform));
            FogPlane = Obj("FogPlane", effects.transform);
            FogPlane.SetActive(false);
            Set(effects, "fogPlane", FogPlane);

            // The camera effects sit under the scene's camera parent. Fog starts inactive here
            // too, and ChessboardTests reads the private fogAlpha of CameraFx by reflection.
            GameObject fx = Obj("CameraEffects", Scene.Views.CameraParent);
            CameraFx = fx.AddComponent<CameraEffects>();
            Set(CameraFx, "fadeAnim", fx.AddComponent<Animator>());
            Fog = Obj("Fog", fx.transform);
            Fog.SetActive(false);
            Set(CameraFx, "fog", Fog);

            GameObject grimora = Obj("Grimora");
            GrimoraAnimationController figure = grimora.AddComponent<GrimoraAnimationController>();
            Set(figure, "headAnim", Child<Animator>("Head", grimora.transform));
            // The Hand object gets a collider and a HighlightedInteractable. The same interactable
            // goes into the controller's hand field and into GrimoraHand, which the losing test
            // clicks to end the chapter.
            GameObject hand = Obj("Hand", grimora.transform);
            hand.AddComponent<BoxCollider>();
            Set(figure, "hand", hand.AddComponent<HighlightedInteractable>());

            Obj("SpecialNodeHandler").AddComponent<SpecialNodeHandler>();
            GrimoraHand = hand.GetComponent<HighlightedInteractable>();
            BuildEnding();
        }

        /// <summary>
        /// What a lost chessboard battle glitches away or shows: the crypt's gravestone cards,
        /// the rule book, the deletion window and the terminal text the chapter ends on.
        /// </summary>
        private void BuildEnding()
        {
            // Gravestone card prefab: a PlayableCard whose animation controller has its renderer,
            // stats layer, arm, damage marks, particles and fade material set. It becomes the
            // spawner's playableCardPrefab, so cards spawned in the chessboard battles are built
            // from it.
            GameObject card = Obj("GravestoneCard");
            card.AddComponent<BoxCollider>();
            card.AddComponent<PlayableCard>();
            GameObject animObj = Obj("Anim", card.transform);
            animObj.AddComponent<Animator>();
            GravestoneCardAnimationController anim = animObj.AddComponent<GravestoneCardAnimationController>();
            GameObject face = Obj("Gravestone", animObj.transform);
            Set(anim, "cardRenderer", face.AddComponent<MeshRenderer>());
            Set(anim, "statsLater", face.AddComponent<GravestoneRenderStatsLayer>());
            Set(anim, "armAnim", Child<Animator>("Arm", animObj.transform));
            Set(anim, "damageMarks", Child<MeshRenderer>("DamageMarks", animObj.transform));
            Set(anim, "damageParticles", Child<ParticleSystem>("Damage", animObj.transform));
            Set(anim, "deathParticles", Child<ParticleSystem>("DeathParticles", animObj.transform));
            Set(anim, "fadeMaterial", new Material());
            Set(Scene.Spawner, "playableCardPrefab", EngineHost.MakePrefab(card));

            // The rule book controller goes through SceneWiring.Wire. The losing test asserts
            // afterwards that no TableRuleBook remains.
            RuleBookController book = Tests.Pixel.SceneWiring.Wire(Obj("RuleBook").AddComponent<RuleBookController>());
            Set(book, "bookInfo", new RuleBookInfo { pageRanges = new List<PageRangeInfo>() });
            GameObject tableBook = Obj("TableRuleBook");
            Set(tableBook.AddComponent<TableRuleBook>(), "anim", tableBook.AddComponent<Animator>());
            // The deletion window's timing curve has a single key, at time 0 with value 1.
            Set(Tests.Pixel.SceneWiring.Wire(Obj("FinaleDeletionCanvas").AddComponent<FinaleDeletionWindowManager>()), "deleteTimingCurve", new AnimationCurve(new Keyframe(0f, 1f)));
            // The terminal is placed under the UIManager found in the scene. It gets one
            // pixel-text line and the new-game command-line segment to play on start, and it
            // starts inactive.
            Terminal = Obj("CommandLine", Object.FindObjectOfType<UIManager>().transform);
            CommandLineTextDisplayer text = Terminal.AddComponent<CommandLineTextDisplayer>();
            Set(text, "pixelTexts", new List<GBC.PixelText> { Tests.Pixel.SceneWiring.Wire(Child<GBC.PixelText>("Line", Terminal.transform)) });
            Set(text, "playSegmentOnStart", Resources.Load<CommandLineTextSegment>("Data/CommandLineText/CommandLine_NewGame"));
            Terminal.SetActive(false);
        }

        private void BuildBoard()
        {
            GameObject mapObj = Obj("Chessboard");
            Animator anim = mapObj.AddComponent<Animator>();
            // The grid, the player marker and every piece are parented under DynamicElements,
            // which is set on the map as dynamicElementsParent.
            Transform dynamic = Obj("DynamicElements", mapObj.transform).transform;
            Map = mapObj.AddComponent<ChessboardMap>();
            Set(Map, "mapAnim", anim);
            Set(Map, "dynamicElementsParent", dynamic);

            GameObject gridObj = Obj("NavGrid", dynamic);
            Grid = gridObj.AddComponent<ChessboardNavGrid>();
            Grid.zones = new NavigationZone[SIZE, SIZE];
            // Each square (x, y) gets position (x, 0, -y), a collider, a NavigationZone stored at
            // zones[x, y] and a ChessboardMapNode. For example, square (3,5) sits at z = -5, and
            // moving north to (3,4) raises z to -4.
            for (int x = 0; x < SIZE; x++)
            {
                for (int y = 0; y < SIZE; y++)
                {
                    GameObject square = Obj("Square " + x + "," + y, gridObj.transform);
                    square.transform.position = new Vector3(x, 0f, -y);
                    square.AddComponent<BoxCollider>();
                    Grid.zones[x, y] = square.AddComponent<NavigationZone>();
                    square.AddComponent<ChessboardMapNode>();
                }
            }
            Set(Map, "navGrid", Grid);

            GameObject managerObj = Obj("MapNodeManager", mapObj.transform);
            managerObj.AddComponent<GamepadGridControl>();
            Nodes = managerObj.AddComponent<MapNodeManager>();

            GameObject markerObj = Obj("PlayerMarker", dynamic);
            Marker = markerObj.AddComponent<ChessboardPlayerMarker>();
            Set(Marker, "anim", Child<Animator>("Figurine", markerObj.transform));

            // Save ids 10 and 11 let tests mark an enemy as removed through
            // GrimoraSaveData.removedPieces. The chest uses 20 and the blocker 30.
            EnemyPieces.Add(Piece<ChessboardEnemyPiece>("Enemy0", dynamic, 1, 2, 10));
            EnemyPieces.Add(Piece<ChessboardEnemyPiece>("Enemy1", dynamic, 6, 1, 11));
            // Both enemies share the tier-0 encounter blueprint and the
            // ChessboardEnemyBattleSequencer special encounter. Their four-slot opponent terrain
            // holds a Boulder only in slot 1, which the battle test reads back as
            // OpponentSlots[1].
            foreach (ChessboardEnemyPiece enemy in EnemyPieces)
            {
                Set(enemy, "blueprint", ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/Tier0_Encounter"));
                Set(enemy, "specialEncounterId", "ChessboardEnemyBattleSequencer");
                Set(enemy, "opponentTerrain", new CardInfo[] { null, CardLoader.GetCardByName("Boulder"), null, null });
            }
            Chest = Piece<ChessboardChestPiece>("Chest", dynamic, 2, 6, 20);
            Blocker = Piece<ChessboardBlockerPiece>("Blocker", dynamic, 0, 5, 30);
            // The map's pieces list holds enemies, chest and blocker in that order. The enemy
            // manager gets a separate List holding only the two enemies.
            List<ChessboardPiece> pieces = new List<ChessboardPiece>(EnemyPieces);
            pieces.Add(Chest);
            pieces.Add(Blocker);
            Set(Map, "pieces", pieces);

            Enemies = Obj("EnemyManager").AddComponent<ChessboardEnemyManager>();
            Set(Enemies, "enemyPieces", new List<ChessboardEnemyPiece>(EnemyPieces));
        }

        private static T Piece<T>(string name, Transform parent, int x, int y, int saveId) where T : ChessboardPiece
        {
            // Creates a named child at (x, 0, -y), matching the square layout, and adds the T
            // component. It then fills the component's animator, grid coordinates and save id, so
            // position and grid fields agree.
            GameObject obj = Obj(name, parent);
            obj.transform.position = new Vector3(x, 0f, -y);
            T piece = obj.AddComponent<T>();
            Set(piece, "anim", Child<Animator>("Model", obj.transform));
            Set(piece, "gridXPos", x);
            Set(piece, "gridYPos", y);
            Set(piece, "saveId", saveId);
            return piece;
        }

        private void BuildFlow()
        {
            // Tests wait on this manager's Transitioning and CurrentGameState.
            Flow = Obj("GameFlowManager").AddComponent<GrimoraGameFlowManager>();
        }
    }
}
