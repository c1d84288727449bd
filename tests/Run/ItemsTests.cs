/*
 * Checks how the item manager fills its consumable slots from the run's list of item names.
 * Prefabs for three items and three child slots are set up before the manager's first frame. The
 * test then edits the run's list and calls UpdateItems directly, to check which slots are kept,
 * emptied and refilled.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class ItemsTests : EngineTest
    {
        /// <summary>
        /// Registers a prefab under Prefabs/Items/ plus the name. The prefab holds an item
        /// component of type T and a Model child with an Animator.
        /// </summary>
        private static void ItemPrefab<T>(string name) where T : Item
        {
            GameObject item = new GameObject(name);
            item.AddComponent<T>();
            BattleScene.Child<Animator>("Model", item.transform);
            UnityEngine.Resources.Register("Prefabs/Items/" + name, EngineHost.MakePrefab(item));
        }

        /// <summary>
        /// Held items stay in their slots, dropped ones leave and new ones fill the empty slots in
        /// order; a name without item data gets no slot.
        /// </summary>
        [Fact]
        public void TheItemSlotsFollowTheRunsItems()
        {
            RunState.Run.consumables.AddRange(new[] { "Scissors", "NoSuchItem", "SpecialDagger" });
            List<ConsumableItemSlot> slots = new List<ConsumableItemSlot>();
            ItemsManager items = Make<ItemsManager>("ItemsManager", m =>
            {
                ItemPrefab<ScissorsItem>("Scissors");
                ItemPrefab<SpecialDaggerItem>("SpecialDagger");
                ItemPrefab<ShieldGeneratorItem>("ShieldGenerator");
                for (int i = 0; i < 3; i++)
                {
                    slots.Add(BattleScene.Child<ConsumableItemSlot>("Slot" + i, m.transform));
                }
                // The three slots are stored on the manager by field name before its first frame.
                // Later reads through the same list objects therefore see what the manager put in
                // them.
                Set(m, "consumableSlots", slots);
            });
            EngineHost.RunFrame();
            // NoSuchItem is skipped, so SpecialDagger takes slot 1 instead of slot 2, and slot 2
            // stays empty.
            Assert.Equal(new[] { "Scissors", "SpecialDagger", null }, slots.ConvertAll(s => s.Item?.Data.name));

            RunState.Run.consumables.Remove("Scissors");
            RunState.Run.consumables.Add("ShieldGenerator");
            items.UpdateItems();
            // Removing Scissors frees slot 0. ShieldGenerator, which was appended last, fills that
            // slot, while SpecialDagger stays in slot 1.
            Assert.Equal(new[] { "ShieldGenerator", "SpecialDagger", null }, slots.ConvertAll(s => s.Item?.Data.name));
            AssertNoEngineErrors();
        }
    }
}
