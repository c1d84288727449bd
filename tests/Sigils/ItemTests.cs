/*
 * Drives Part 1 consumable items through the real click flow. Build sets the run's consumables to
 * one item and builds a battle table with item prefabs, rule book, first-person rig, screen
 * effects and a single ConsumableItemSlot registered on the items manager. It then starts the
 * battle in CardBattle state. Tests click that slot, respond with clicks, hovers or keys, and wait
 * on the slot's ActivatingItem flag before checking the board, the run's consumables and the
 * slot's item.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using Tests.Pixel;
using UnityEngine;
using Xunit;

namespace Tests.Sigils
{
    public class ItemTests : EngineTest
    {
        private SigilBoard scene;
        /// <summary>
        /// This is the only slot the items manager knows about, set inside Build, so clicking it
        /// uses the single held item.
        /// </summary>
        private ConsumableItemSlot itemSlot;

        /// <summary>
        /// A Part 1 battle table with one consumable slot on the items manager, the rule book, the
        /// player's first-person rig and the game flow manager, holding the given item.
        /// </summary>
        private void Build(string item)
        {
            // The run holds exactly this one item, which tests later expect to be gone after use
            // or still present after a cancel.
            RunState.Run.consumables.Clear();
            RunState.Run.consumables.Add(item);
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat");
            scene = SigilBoard.Build(s =>
            {
                RegisterItemPrefabs();
                new GameObject("GameFlowManager").AddComponent<GameFlowManager>();
                RuleBookController rulebook = SceneWiring.Wire(new GameObject("RuleBook").AddComponent<RuleBookController>());
                RuleBookInfo book = ScriptableObject.CreateInstance<RuleBookInfo>();
                book.pageRanges = new List<PageRangeInfo>();
                Set(rulebook, "bookInfo", book);
                GameObject player = new GameObject("FirstPersonController");
                player.AddComponent<FirstPersonController>().enabled = false;
                Set(player.AddComponent<FirstPersonAnimationController>(), "pixelCamera", new GameObject("PixelCamera").AddComponent<Camera>());
                SceneWiring.Wire(new GameObject("CameraEffects").AddComponent<CameraEffects>());
                // LostEye and ScreenColor effects are added as children of the scene's screen
                // effects layer; the dagger test reads the LostEye sprite afterwards.
                Transform effects = Object.FindObjectOfType<ScreenEffectsLayer>().transform;
                SceneWiring.Child<LostEyeEffect>(effects, "LostEye");
                SceneWiring.Child<ScreenColorEffect>(effects, "ScreenColor");
                // Registers a plain eyeball weight with a renderer, collider and rigidbody under
                // its ScaleWeights path.
                GameObject eyeball = new GameObject("Weight_Eyeball");
                eyeball.AddComponent<MeshRenderer>();
                eyeball.AddComponent<BoxCollider>();
                eyeball.AddComponent<Rigidbody>();
                Resources.Register("Prefabs/Environment/ScaleWeights/Weight_Eyeball", EngineHost.MakePrefab(eyeball));
                itemSlot = new GameObject("ItemSlot").AddComponent<ConsumableItemSlot>();
                itemSlot.gameObject.AddComponent<BoxCollider>();
                Set(Object.FindObjectOfType<Part1ItemsManager>(), "consumableSlots", new List<ConsumableItemSlot> { itemSlot });
            });
            scene.Battle.StartBattle();
            // The game state is set after StartBattle, so items run as they would in a card
            // battle.
            Singleton<GameFlowManager>.Instance.CurrentGameState = GameState.CardBattle;
        }

        private static void RegisterItemPrefabs()
        {
            // Each item prefab and each first-person animation is registered under its Resources
            // path. The animations carry an Animator and a FirstPersonAnimatorObject.
            Resources.Register("Prefabs/Items/Scissors", Prefab<ScissorsItem>("Scissors"));
            Resources.Register("Prefabs/Items/ShieldGenerator", Prefab<ShieldGeneratorItem>("ShieldGenerator"));
            Resources.Register("Prefabs/Items/SpecialDagger", Prefab<SpecialDaggerItem>("SpecialDagger"));
            foreach (string animation in new[] { "FirstPersonScissors", "SplitCard", "SpecialDaggerAnimation" })
            {
                GameObject obj = new GameObject(animation);
                obj.AddComponent<Animator>();
                obj.AddComponent<FirstPersonAnimatorObject>();
                Resources.Register("Prefabs/FirstPersonAnimations/" + animation, EngineHost.MakePrefab(obj));
            }
        }

        /// <summary>
        /// Builds a prefab that holds an Animator together with the item component T.
        /// </summary>
        private static GameObject Prefab<T>(string name) where T : Item
        {
            GameObject obj = new GameObject(name);
            obj.AddComponent<Animator>();
            obj.AddComponent<T>();
            return EngineHost.MakePrefab(obj);
        }

        private PlayableCard Opponent(string card, int slot)
        {
            PlayableCard placed = scene.Battle.PutCard(card, scene.OpponentSlots[slot]);
            return placed;
        }

        [Fact]
        public void ScissorsCutTheChosenCardAndASkinkLeavesItsTail()
        {
            Build("Scissors");
            PlayableCard skink = Opponent("Skink", 1);

            scene.Battle.Click(itemSlot);
            // Waits for the view to turn to the opponent's row, then half a second more before
            // picking slot 1.
            EngineHost.RunUntil(() => Singleton<ViewManager>.Instance.CurrentView == View.OpponentQueue, 600);
            EngineHost.RunSeconds(0.5f);
            scene.Battle.Click(scene.OpponentSlots[1]);
            EngineHost.RunUntil(() => !itemSlot.ActivatingItem, 600);

            // Unity's == reports the destroyed Skink as null. Its SkinkTail takes the slot, and
            // the used scissors leave both the run and the slot.
            Assert.True(skink == null);
            Assert.Equal("SkinkTail", scene.OpponentSlots[1].Card.Info.name);
            Assert.Empty(RunState.Run.consumables);
            Assert.Null(itemSlot.Item);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ScissorsFollowTheHoveredSlotRefuseUncuttableCardsAndLookingAwayCancels()
        {
            Build("Scissors");
            Opponent("Stoat", 0);
            PlayableCard tree = Opponent("Tree", 2);

            scene.Battle.Click(itemSlot);
            EngineHost.RunUntil(() => Singleton<ViewManager>.Instance.CurrentView == View.OpponentQueue, 600);
            EngineHost.RunSeconds(0.5f);
            scene.Battle.Hover(scene.OpponentSlots[2]);
            EngineHost.RunSeconds(0.3f);
            // While hovering, the animated scissors must sit over slot 2's x position to within 3
            // decimal places.
            Assert.Equal(scene.OpponentSlots[2].transform.position.x, Object.FindObjectOfType<FirstPersonAnimatorObject>().transform.position.x, 3);
            scene.Battle.Click(scene.OpponentSlots[2]);
            // Clicking the Tree shows a refusal text and nothing is cut. The down-arrow tap then
            // looks away and cancels, so the Tree stays and the scissors are kept.
            Assert.True(scene.Battle.Text.Displaying);
            Input.TapKey(KeyCode.DownArrow);
            EngineHost.RunUntil(() => !itemSlot.ActivatingItem, 600);

            Assert.Equal(tree, scene.OpponentSlots[2].Card);
            Assert.Equal(new[] { "Scissors" }, RunState.Run.consumables);
            Assert.NotNull(itemSlot.Item);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ScissorsWithNothingToCutOnlyShake()
        {
            Build("Scissors");
            Opponent("Tree", 0);

            scene.Battle.Click(itemSlot);

            // With only a Tree across the board, the click just plays the shake state and never
            // starts activating, so the scissors remain.
            Assert.Contains("shake", itemSlot.Item.Anim.PlayedStates);
            Assert.False(itemSlot.ActivatingItem);
            Assert.Equal(new[] { "Scissors" }, RunState.Run.consumables);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ShieldGeneratorShieldsEveryUnshieldedPlayerCard()
        {
            Build("ShieldGenerator");
            PlayableCard stoat = scene.Battle.PutCard("Stoat", scene.PlayerSlots[0]);
            PlayableCard wolf = scene.Battle.PutCard("Wolf", scene.PlayerSlots[2]);
            PlayableCard enemy = Opponent("Stoat", 1);

            scene.Battle.Click(itemSlot);
            EngineHost.RunUntil(() => !itemSlot.ActivatingItem, 600);

            // Both player cards gain a shield, recorded as a hidden DeathShield, while the
            // opponent's Stoat gets none.
            Assert.True(stoat.HasShield() && wolf.HasShield());
            Assert.False(enemy.HasShield());
            Assert.Contains(Ability.DeathShield, stoat.Status.hiddenAbilities);
            Assert.Empty(RunState.Run.consumables);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SpecialDaggerTakesAnEyeForFourDamageAndQueuesTheEyeballChoice()
        {
            Build("SpecialDagger");

            scene.Battle.Click(itemSlot);
            FirstPersonAnimatorObject stab = null;
            // Waits for the stab animation object to exist, then fires its private keyframe
            // callbacks 0 to 4 by reflection, 0.2 seconds apart, as a playing animation would.
            EngineHost.RunUntil(() => (stab = Object.FindObjectOfType<FirstPersonAnimatorObject>()) != null, 600);
            for (int keyframe = 0; keyframe < 5; keyframe++)
            {
                typeof(FirstPersonAnimatorObject).GetMethod("OnCallbackKeyframe", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(stab, new object[] { keyframe });
                EngineHost.RunSeconds(0.2f);
            }
            EngineHost.RunUntil(() => !itemSlot.ActivatingItem, 1200);

            // Afterwards the scale reads 4, the eye is marked missing and the dagger story event
            // is done. The turn manager's post-battle node, read from its auto-property backing
            // field, is a ChooseEyeballNodeData, and the LostEye sprite is fully opaque.
            Assert.Equal(4, scene.Battle.Life.Balance);
            Assert.Equal(EyeballState.Missing, RunState.Run.eyeState);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.SpecialDaggerUsed));
            Assert.IsType<ChooseEyeballNodeData>(Get<SpecialNodeData>(scene.Battle.Turns, "<PostBattleSpecialNode>k__BackingField"));
            Assert.Equal(1f, Object.FindObjectOfType<LostEyeEffect>().GetComponentInChildren<SpriteRenderer>().color.a);
            AssertNoEngineErrors();
        }
    }
}
