using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class FollowupHammerTests : EngineTest
    {
        /// <summary>
        /// The Part 3 table's hammer slot, holding the hammer's data, and the hammer item prefab.
        /// The prefab can only hold a plain Item: src has no ConsumableItem class for the hammer.
        /// </summary>
        private static void AddHammerSlot(BattleScene s)
        {
            GameObject hammer = new GameObject("Hammer");
            hammer.AddComponent<Item>();
            new GameObject("Model").AddComponent<Animator>().transform.SetParent(hammer.transform);
            Resources.Register("Prefabs/Items/Hammer", EngineHost.MakePrefab(hammer));

            GameObject slotObj = new GameObject("HammerSlot");
            slotObj.AddComponent<BoxCollider>();
            HammerItemSlot slot = slotObj.AddComponent<HammerItemSlot>();
            Set(slot, "hammerData", ItemsUtil.GetConsumableByName("Hammer"));
            Set(Object.FindObjectOfType<ItemsManager>(), "hammerSlot", slot);
        }

        [Fact]
        public void APart3BattleStartPutsTheHammerInItsSlot()
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            BattleScene scene = BattleScene.BuildScene("Part3_Cabin", AddHammerSlot);
            HammerItemSlot slot = Object.FindObjectOfType<HammerItemSlot>();
            Assert.Null(slot.Item);

            scene.StartBattle();

            Assert.Equal("Hammer", slot.Item.Data.name);
            Assert.Same(slot.transform, slot.Item.transform.parent);
            Assert.Contains(slot, ItemsManager.Instance.Slots);
            AssertNoEngineErrors();
        }
    }
}
