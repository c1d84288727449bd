/*
 * Tests for a consumable item slot on the battle table. Build sets up a battle with six Stoats in
 * the deck, a ShieldGenerator prefab registered with Resources, a clickable slot with a rule-book
 * child, and a rule book with one Items page. It then puts the item in both the run's consumables
 * and the slot. StartBattle must follow Build whenever a test needs the main phase. Without it the
 * game state stays outside CardBattle and the item only gives a hint.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// A consumable item in its slot on the battle table: used in the main phase, refused with a hint and a shake
    /// otherwise, and alt-clicked to its rule book page.
    /// </summary>
    public class UiItemTests : EngineTest
    {
        /// <summary>
        /// These fields are filled inside Build's callback. Each test calls Build before touching
        /// them.
        /// </summary>
        private BattleScene battle;
        private ConsumableItemSlot slot;
        private GenericAltInputInteractable rulebookInteractable;
        private RuleBookController book;

        private void Build()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat");
            battle = BattleScene.Build(s =>
            {
                // The prefab gets a Model child carrying an Animator. The tests read the item's
                // animation state, expecting "shake" when it is refused.
                GameObject itemPrefab = new GameObject("ShieldGenerator");
                itemPrefab.AddComponent<ShieldGeneratorItem>();
                GameObject model = new GameObject("Model");
                model.transform.SetParent(itemPrefab.transform);
                model.AddComponent<Animator>();
                Resources.Register("Prefabs/Items/ShieldGenerator", EngineHost.MakePrefab(itemPrefab));

                // The slot and its Rulebook child each get their own BoxCollider, so a left click
                // reaches the slot and an alt click reaches the rule-book interactable.
                GameObject slotObj = new GameObject("ItemSlot");
                slotObj.AddComponent<BoxCollider>();
                slot = slotObj.AddComponent<ConsumableItemSlot>();
                GameObject alt = new GameObject("Rulebook");
                alt.transform.SetParent(slotObj.transform);
                alt.AddComponent<BoxCollider>();
                rulebookInteractable = alt.AddComponent<GenericAltInputInteractable>();
                Set(slot, "rulebookInteractable", rulebookInteractable);

                book = RulebookTests.BuildBook(AbilityMetaCategory.Part3Rulebook, new List<PageRangeInfo>
                {
                    RulebookTests.Range(PageRangeType.Items, RulebookTests.Page<ItemPage>(p =>
                    {
                        Set(p, "iconRenderer", p.gameObject.AddComponent<SpriteRenderer>());
                        Set(p, "nameTextMesh", RulebookTests.Mesh("Name", p.gameObject));
                        Set(p, "descriptionTextMesh", RulebookTests.Mesh("Description", p.gameObject));
                    })),
                });

                // Turning the GameFlowManager off stops Unity from calling its update methods.
                // StartBattle sets CurrentGameState by hand instead.
                GameFlowManager flow = new GameObject("GameFlow").AddComponent<GameFlowManager>();
                flow.enabled = false;
            });
            ProgressionData.SetMechanicLearned(MechanicsConcept.Rulebook);
            // The item is both listed in the run's consumables and created in the slot. Using it
            // should clear both.
            RunState.Run.consumables.Add("ShieldGenerator");
            slot.CreateItem("ShieldGenerator");
            EngineHost.RunFrame();
        }

        private void StartBattle()
        {
            GameFlowManager.Instance.CurrentGameState = GameState.CardBattle;
            battle.StartBattle();
            Assert.True(battle.PlayerCanAct);
        }

        [Fact]
        public void UsingTheItemInTheMainPhaseShieldsTheCardsAndUsesItUp()
        {
            Build();
            StartBattle();
            PlayableCard stoat = battle.PutCard("Stoat", battle.PlayerSlots[0]);
            Assert.False(stoat.HasShield());

            // While the item is activating, the interaction cursor is disabled. The test waits up
            // to 600 frames for the activation to finish.
            battle.Click(slot);
            EngineHost.RunFrames(2);
            Assert.True(slot.ActivatingItem);
            Assert.True(InteractionCursor.Instance.InteractionDisabled);
            Assert.True(EngineHost.RunUntil(() => !slot.ActivatingItem, 600));

            // After use the Stoat has a shield, the slot is empty, the consumable is gone from the
            // run, UsingConsumables is learned, and the cursor is enabled again.
            Assert.True(stoat.HasShield());
            Assert.Null(slot.Item);
            Assert.DoesNotContain("ShieldGenerator", RunState.Run.consumables);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.UsingConsumables));
            Assert.False(InteractionCursor.Instance.InteractionDisabled);
            AssertNoEngineErrors();
        }

        [Fact]
        public void WithNoCardToShieldTheItemShakesAndStays()
        {
            Build();
            StartBattle();

            // With no card on the board, the click does not start an activation. The item shakes
            // and stays in the consumables.
            battle.Click(slot);
            EngineHost.RunFrames(2);

            Assert.False(slot.ActivatingItem);
            Assert.Equal("shake", slot.Item.Anim.CurrentStateName);
            Assert.Contains("ShieldGenerator", RunState.Run.consumables);
            AssertNoEngineErrors();
        }

        [Fact]
        public void OutsideABattleInPart1TheItemGivesAHint()
        {
            // StartBattle is skipped, so the state is not CardBattle. The hint dialogue is
            // accepted either as already played or as still playing.
            Build();

            battle.Click(slot);
            EngineHost.RunFrames(2);

            Assert.Equal("shake", slot.Item.Anim.CurrentStateName);
            Assert.True(battle.Text.Displaying);
            Assert.True(DialogueEventsData.EventIsPlayed("Hint_ConsumableOutsideOfBattle") || battle.Text.PlayingEvent);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AltClickOpensTheRuleBookAtTheItem()
        {
            Build();
            StartBattle();
            // The alt interactable is enabled and put under the pointer, then given one frame to
            // register the hover before Mouse1 is tapped.
            rulebookInteractable.SetEnabled(true);

            Physics.PointerHit = rulebookInteractable.GetComponent<Collider>();
            EngineHost.RunFrame();
            Input.TapKey(KeyCode.Mouse1);
            EngineHost.RunFrames(2);

            Assert.True(book.Shown);
            // The 0.3 seconds let the page flipper bring the item's page to the top. The name and
            // description are read from that top page.
            EngineHost.RunSeconds(0.3f);
            ItemPage shown = Get<Transform>(book.GetComponentInChildren<RulebookPageFlipper>(), "topPage").GetComponentInChildren<ItemPage>();
            Assert.Equal("Shield Generator", Get<TMPro.TextMeshPro>(shown, "nameTextMesh").text);
            Assert.Equal("To the user: Gives each of your cards on the board that has no shield a death shield.", Get<TMPro.TextMeshPro>(shown, "descriptionTextMesh").text);
            AssertNoEngineErrors();
        }
    }
}
