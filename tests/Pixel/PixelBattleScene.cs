/*
 * Builds, in code, the objects the pixel card battle scene holds, and registers the prefabs that
 * code loads by resource path. Register stores the card, deck and attack-animation prefabs and
 * gives SceneManager this instance's Build as the builder for the scene name, so the objects are
 * made only when that scene loads. Load registers and then loads. Build fills the public fields
 * and the three slot lists that tests read. It creates each manager and hands it its references by
 * field name. The board and the sprite setter get copies taken from those same slot lists.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The objects of the pixel card battle scene ("GBC_CardBattle") and its prefabs (the pixel
    /// card, the deck, the attack effects), built as the scene would hold them.
    /// </summary>
    public class PixelBattleScene
    {
        /// <summary>
        /// Used both to register the builder and to load the scene, so the two always name the same
        /// scene.
        /// </summary>
        public const string SCENE = "GBC_CardBattle";

        /// <summary>
        /// These fields stay null until Build runs on this instance when the scene loads.
        /// </summary>
        public TurnManager Turns;
        public PixelBoardManager Board;
        public PixelPlayerHand Hand;
        public PixelCardDrawPiles Piles;
        public PixelResourcesManager Resources;
        public PixelLifeManager Life;
        public PixelScales Scales;
        public PixelCombatBell Bell;
        public HammerButton Hammer;
        public TextBox TextBox;
        public PixelBoardSpriteSetter SpriteSetter;
        public PixelBossSkull Skull;
        public DeckCountUI DeckCount;
        public GBCCloverButton Clover;
        public ExcessDamagePanel ExcessPanel;
        /// <summary>
        /// Four of each after a build, in column order from left to right.
        /// </summary>
        public List<PixelCardSlot> PlayerSlots = new List<PixelCardSlot>();
        public List<PixelCardSlot> OpponentSlots = new List<PixelCardSlot>();
        public List<PixelQueuedCardSlot> QueueSlots = new List<PixelQueuedCardSlot>();

        /// <summary>
        /// Registers the prefabs and the scene; the scene is built when it loads.
        /// </summary>
        public static PixelBattleScene Register()
        {
            // The instance is returned with its fields still empty; they are filled later, when
            // the scene loads and the builder runs.
            PixelBattleScene scene = new PixelBattleScene();
            RegisterPrefabs();
            // The builder is an instance method, so the scene's objects end up in the fields of
            // the object returned here.
            SceneManager.RegisterSceneBuilder(SCENE, scene.Build);
            return scene;
        }

        /// <summary>
        /// Loads the battle scene straight away (as the overworld would before a battle).
        /// </summary>
        public static PixelBattleScene Load()
        {
            PixelBattleScene scene = Register();
            SceneManager.LoadScene(SCENE);
            return scene;
        }

        /// <summary>
        /// Path the card prefab is registered under, and the same path Build loads it from for the
        /// card spawner.
        /// </summary>
        public const string CARD_PREFAB = "Prefabs/GBCCardBattle/PixelPlayableCard";

        public static void RegisterPrefabs()
        {
            // The card prefab is built once per registration and stored by path.
            UnityEngine.Resources.Register(CARD_PREFAB, MakeCardPrefab());
            GameObject deck = new GameObject("Deck");
            deck.AddComponent<Deck>();
            UnityEngine.Resources.Register("Prefabs/CardBattle/Deck", deck);
            // Each temple name gets its own empty GameObject, registered under AttackAnimation_
            // plus that name.
            foreach (string temple in new[] { "Nature", "Undead", "Tech", "Wizard" })
            {
                UnityEngine.Resources.Register("Prefabs/GBCCardBattle/AttackAnimations/AttackAnimation_" + temple, new GameObject("AttackAnimation_" + temple));
            }
        }

        /// <summary>
        /// The pixel card: collider, border, animator with its controller, the stats layer and the
        /// face (background, texts, ability icons with one group for one and for two sigils).
        /// </summary>
        public static GameObject MakeCardPrefab()
        {
            // Declared outside the EngineHost.Build callback because it is assigned inside the
            // callback and returned after it.
            GameObject card = null;
            EngineHost.Build(() =>
            {
                card = new GameObject("PixelPlayableCard");
                card.AddComponent<BoxCollider2D>();
                PixelPlayableCard playable = card.AddComponent<PixelPlayableCard>();
                // The hierarchy runs from card to Anim to Face. Anim holds the animator, the
                // animation controller and the stats layer. Face holds the sprite renderer and the
                // displayer.
                GameObject anim = new GameObject("Anim");
                anim.transform.SetParent(card.transform, false);
                anim.AddComponent<Animator>();
                PixelCardAnimationController controller = Wire(anim.AddComponent<PixelCardAnimationController>());
                RenderPixelStatsLayer layer = anim.AddComponent<RenderPixelStatsLayer>();
                GameObject face = new GameObject("Face");
                face.transform.SetParent(anim.transform, false);
                face.AddComponent<SpriteRenderer>();
                PixelCardDisplayer displayer = face.AddComponent<PixelCardDisplayer>();
                PixelCardAbilityIcons icons = Child<PixelCardAbilityIcons>(displayer, "AbilityIcons", 3);
                List<GameObject> groups = new List<GameObject>();
                // Group1 gets one icon renderer (Icon0) and Group2 gets two (Icon0, Icon1). The
                // one-icon group comes first in the list.
                for (int n = 1; n <= 2; n++)
                {
                    GameObject group = new GameObject("Group" + n);
                    group.transform.SetParent(icons.transform, false);
                    for (int i = 0; i < n; i++)
                    {
                        Child<SpriteRenderer>(group.transform, "Icon" + i);
                    }
                    groups.Add(group);
                }
                // References are set from the inside out: icons into the displayer, then the
                // displayer into the stats layer, then the controller and layer into the playable
                // card. Each is set before Wire runs on the component that holds it.
                EngineTestAccess.Set(icons, "abilityIconGroups", groups);
                EngineTestAccess.Set(displayer, "abilityIcons", icons);
                // Four empty sprites fill the rare-card details list.
                EngineTestAccess.Set(displayer, "rareCardDetails", new List<Sprite> { new Sprite(), new Sprite(), new Sprite(), new Sprite() });
                Wire(displayer);
                EngineTestAccess.Set(layer, "cardDisplayer", displayer);
                EngineTestAccess.Set(layer, "textCanvases", new List<Canvas>());
                Wire(layer);
                EngineTestAccess.Set(playable, "anim", controller);
                EngineTestAccess.Set(playable, "statsLayer", layer);
                Wire(playable);
                // Made a prefab only after every reference on it has been set.
                EngineHost.MakePrefab(card);
            });
            return card;
        }

        private void Build()
        {
            // Cleared first so a second load of the scene leaves only the newly built slots in the
            // lists.
            PlayerSlots.Clear();
            OpponentSlots.Clear();
            QueueSlots.Clear();

            GameObject cameraObj = new GameObject("Main Camera");
            // Tagged MainCamera. The same camera is later given to the interaction cursor as its
            // ray camera.
            cameraObj.tag = "MainCamera";
            Camera camera = cameraObj.AddComponent<Camera>();

            GameObject turnObj = new GameObject("TurnManager");
            Turns = turnObj.AddComponent<TurnManager>();
            // The combat phase manager shares the TurnManager object. Its excess-damage panel is
            // read back after Wire and starts inactive; the win test later reads that panel's
            // header text.
            PixelCombatPhaseManager combat = Wire(turnObj.AddComponent<PixelCombatPhaseManager>());
            ExcessPanel = Get<ExcessDamagePanel>(combat, "excessDamagePanel");
            ExcessPanel.gameObject.SetActive(false);

            GameObject boardObj = new GameObject("PixelBoardManager");
            Board = boardObj.AddComponent<PixelBoardManager>();
            // x = -0.6 + 0.4 * i gives the columns -0.6, -0.2, 0.2 and 0.6. The player row sits at
            // y = -0.3, the opponent row at 0.3 and the queue row at 0.8.
            for (int i = 0; i < 4; i++)
            {
                PlayerSlots.Add(MakeSlot<PixelCardSlot>(boardObj, "PlayerSlot" + i, new Vector3(-0.6f + 0.4f * i, -0.3f, 0f)));
                OpponentSlots.Add(MakeSlot<PixelCardSlot>(boardObj, "OpponentSlot" + i, new Vector3(-0.6f + 0.4f * i, 0.3f, 0f)));
                QueueSlots.Add(MakeSlot<PixelQueuedCardSlot>(boardObj, "QueueSlot" + i, new Vector3(-0.6f + 0.4f * i, 0.8f, 0f)));
            }
            // The board gets new lists copied from the test lists and typed as its base slot
            // types, so later changes to the test lists do not reach the board.
            EngineTestAccess.Set(Board, "playerSlots", new List<CardSlot>(PlayerSlots));
            EngineTestAccess.Set(Board, "opponentSlots", new List<CardSlot>(OpponentSlots));
            EngineTestAccess.Set(Board, "opponentQueueSlots", new List<HighlightedInteractable>(QueueSlots));

            GameObject handObj = new GameObject("PixelPlayerHand");
            Hand = handObj.AddComponent<PixelPlayerHand>();
            GamepadGridControl grid = Child<GamepadGridControl>(Hand, "BoardGamepadGrid");
            List<GamepadGridControl.Row> rows = new List<GamepadGridControl.Row>();
            // Four empty rows for the board's gamepad grid.
            for (int i = 0; i < 4; i++)
            {
                rows.Add(new GamepadGridControl.Row());
            }
            EngineTestAccess.Set(grid, "rows", rows);
            EngineTestAccess.Set(Hand, "boardGamepadGrid", grid);
            Wire(Hand);

            Piles = new GameObject("PixelCardDrawPiles").AddComponent<PixelCardDrawPiles>();

            GameObject resourcesObj = new GameObject("PixelResourcesManager");
            Resources = resourcesObj.AddComponent<PixelResourcesManager>();
            List<SpriteRenderer> energy = new List<SpriteRenderer>();
            // Six energy renderers and three gem renderers, each a named child of the resources
            // manager.
            for (int i = 0; i < 6; i++)
            {
                energy.Add(Child<SpriteRenderer>(Resources, "Energy" + i));
            }
            EngineTestAccess.Set(Resources, "energyRenderers", energy);
            List<SpriteRenderer> gems = new List<SpriteRenderer>();
            for (int i = 0; i < 3; i++)
            {
                gems.Add(Child<SpriteRenderer>(Resources, "Gem" + i));
            }
            EngineTestAccess.Set(Resources, "gemRenderers", gems);
            Wire(Resources);
            // The femur animation renderer is read back after Wire. Its object gets a
            // CursorTrailEffect and is then hidden.
            Get<SpriteRenderer>(Resources, "femurAnimation").gameObject.AddComponent<CursorTrailEffect>();
            Get<SpriteRenderer>(Resources, "femurAnimation").gameObject.SetActive(false);

            GameObject lifeObj = new GameObject("PixelLifeManager");
            Life = lifeObj.AddComponent<PixelLifeManager>();
            // The scales are a child of the life manager, set on it and also kept in Scales for
            // tests.
            Scales = Child<PixelScales>(Life, "Scales");
            EngineTestAccess.Set(Life, "scales", Scales);

            GameObject viewObj = new GameObject("ViewManager");
            Wire(viewObj.AddComponent<ViewManager>());
            // The trigger handler and the gamepad input handler only need to exist; no references
            // are set on them here.
            new GameObject("GlobalTriggerHandler").AddComponent<GlobalTriggerHandler>();
            new GameObject("GamepadInputHandler").AddComponent<GamepadInputHandler>();
            InteractionCursor2D cursor = new GameObject("InteractionCursor").AddComponent<InteractionCursor2D>();
            EngineTestAccess.Set(cursor, "rayCamera", camera);
            Wire(cursor);

            CardSpawner spawner = new GameObject("CardSpawner").AddComponent<CardSpawner>();
            // Loaded from the path RegisterPrefabs used, so the prefabs must be registered before
            // the scene builds. The same prefab serves as both the normal and the giant card.
            GameObject cardPrefab = UnityEngine.Resources.Load<GameObject>(CARD_PREFAB);
            EngineTestAccess.Set(spawner, "playableCardPrefab", cardPrefab);
            EngineTestAccess.Set(spawner, "giantPlayableCardPrefab", cardPrefab);

            TextBox = Wire(new GameObject("TextBox").AddComponent<TextBox>());
            // The box, the prompt and the continue arrow all start hidden.
            Get<GameObject>(TextBox, "boxParent").SetActive(false);
            Get<GameObject>(TextBox, "promptParent").SetActive(false);
            Get<GameObject>(TextBox, "continueArrow").SetActive(false);
            Wire(new GameObject("CardPreviewPanel").AddComponent<CardPreviewPanel>());
            new GameObject("DialogueHandler").AddComponent<DialogueHandler>();

            GameObject hammerObj = new GameObject("HammerButton");
            Hammer = hammerObj.AddComponent<HammerButton>();
            GenericUIButton hammerButton = Child<GenericUIButton>(Hammer, "Button");
            EngineTestAccess.Set(Hammer, "button", hammerButton);
            Wire(Hammer);
            // The hammer's slots frame starts hidden.
            Get<GameObject>(Hammer, "slotsFrame").SetActive(false);

            // The bell gets a BoxCollider2D. PixelBattle.Click needs that collider, because it
            // points the 2D hit at the target's collider before tapping.
            Bell = MakeSlotlike<PixelCombatBell>("CombatBell");

            SpriteSetter = new GameObject("PixelBoardSpriteSetter").AddComponent<PixelBoardSpriteSetter>();
            List<PixelBoardSpriteSetter.BoardThemeSpriteSet> sets = new List<PixelBoardSpriteSetter.BoardThemeSpriteSet>();
            // One sprite set per theme value from 0 below NUM_THEMES. Every sprite is named from
            // the theme's printed name plus a suffix, such as _board or _bell_pressed, so the
            // applied theme can be read from sprite names.
            for (int i = 0; i < (int)PixelBoardSpriteSetter.BoardTheme.NUM_THEMES; i++)
            {
                string theme = ((PixelBoardSpriteSetter.BoardTheme)i).ToString();
                sets.Add(new PixelBoardSpriteSetter.BoardThemeSpriteSet
                {
                    id = (PixelBoardSpriteSetter.BoardTheme)i,
                    boardMain = new Sprite { name = theme + "_board" },
                    boardFill = new Sprite { name = theme + "_fill" },
                    slotDefault = new Sprite { name = theme + "_slot" },
                    slotHighlight = new Sprite { name = theme + "_slot_highlight" },
                    queueSlotDefault = new Sprite { name = theme + "_queue" },
                    queueSlotHighlight = new Sprite { name = theme + "_queue_highlight" },
                    combatBellNonInteractable = new Sprite { name = theme + "_bell_off" },
                    combatBellDefault = new Sprite { name = theme + "_bell" },
                    combatBellHighlighted = new Sprite { name = theme + "_bell_highlight" },
                    combatBellPressed = new Sprite { name = theme + "_bell_pressed" },
                });
            }
            EngineTestAccess.Set(SpriteSetter, "themeSpriteSets", sets);
            EngineTestAccess.Set(SpriteSetter, "playerSlots", new List<PixelCardSlot>(PlayerSlots));
            EngineTestAccess.Set(SpriteSetter, "opponentSlots", new List<PixelCardSlot>(OpponentSlots));
            // The cast to PixelCardSlot holds because MakeSlot constrains its type to
            // PixelCardSlot.
            EngineTestAccess.Set(SpriteSetter, "queueSlots", QueueSlots.ConvertAll(x => (PixelCardSlot)x));
            EngineTestAccess.Set(SpriteSetter, "combatBell", Bell);
            Wire(SpriteSetter);

            // The skull, deck count and clover button get nothing set before Wire.
            Skull = Wire(new GameObject("PixelBossSkull").AddComponent<PixelBossSkull>());
            DeckCount = Wire(new GameObject("DeckCountUI").AddComponent<DeckCountUI>());
            Clover = Wire(new GameObject("CloverButton").AddComponent<GBCCloverButton>());
        }

        /// <summary>
        /// Makes a named object under the board with a BoxCollider2D so clicks can hit it. The
        /// position is set as a world position after parenting.
        /// </summary>
        private static T MakeSlot<T>(GameObject board, string name, Vector3 position) where T : PixelCardSlot
        {
            GameObject obj = new GameObject(name);
            obj.transform.SetParent(board.transform, false);
            obj.transform.position = position;
            obj.AddComponent<BoxCollider2D>();
            return Wire(obj.AddComponent<T>());
        }

        /// <summary>
        /// Same as MakeSlot, but the object has no parent and keeps its default position.
        /// </summary>
        private static T MakeSlotlike<T>(string name) where T : Component
        {
            GameObject obj = new GameObject(name);
            obj.AddComponent<BoxCollider2D>();
            return Wire(obj.AddComponent<T>());
        }

        /// <summary>
        /// Shorthand that forwards to EngineTestAccess.Get, so Build reads wired fields by name.
        /// </summary>
        private static TValue Get<TValue>(object target, string field)
        {
            return EngineTestAccess.Get<TValue>(target, field);
        }
    }
}
