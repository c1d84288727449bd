/*
 * Gives a part 3 battle a hammer item slot and follows the hammer through a battle. The slot is
 * empty before the battle and holds a hammer once the battle starts. Used on the player's own
 * slot, the hammer destroys the card there and stays in the slot, and it is gone after the battle
 * ends. AddHammerSlot registers the hammer prefabs, builds the rig, rule book and flow manager,
 * and points the items manager's hammerSlot at the new slot.
 */
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class HammerTests : EngineTest
    {
        /// <summary>
        /// The Part 3 table's hammer slot, holding the hammer's data, the hammer item prefab, its
        /// first-person animation, the player's rig, the rule book and the game flow manager.
        /// </summary>
        private static void AddHammerSlot(BattleScene s)
        {
            GameObject hammer = new GameObject("Hammer");
            // The hammer gets a child Animator named Model, and the first-person hammer has its
            // own Animator and FirstPersonAnimatorObject.
            hammer.AddComponent<HammerItem>();
            new GameObject("Model").AddComponent<Animator>().transform.SetParent(hammer.transform);
            Resources.Register("Prefabs/Items/Hammer", EngineHost.MakePrefab(hammer));
            GameObject firstPerson = new GameObject("FirstPersonHammer");
            firstPerson.AddComponent<Animator>();
            firstPerson.AddComponent<FirstPersonAnimatorObject>();
            Resources.Register("Prefabs/FirstPersonAnimations/FirstPersonHammer", EngineHost.MakePrefab(firstPerson));
            s.BuildFirstPersonRig();
            TableScene.BuildRuleBook();
            new GameObject("GameFlowManager").AddComponent<GameFlowManager>();

            GameObject slotObj = new GameObject("HammerSlot");
            slotObj.AddComponent<BoxCollider>();
            HammerItemSlot slot = slotObj.AddComponent<HammerItemSlot>();
            Set(slot, "hammerData", ItemsUtil.GetConsumableByName("Hammer"));
            // FindObjectOfType needs an items manager already in the scene before the slot is
            // wired to it.
            Set(Object.FindObjectOfType<ItemsManager>(), "hammerSlot", slot);
        }

        [Fact]
        public void APart3BattleGivesAHammerThatDestroysOwnCardsAndLeavesAtBattleEnd()
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            BattleScene scene = BattleScene.BuildScene("Part3_Cabin", AddHammerSlot);
            HammerItemSlot slot = Object.FindObjectOfType<HammerItemSlot>();
            Assert.Null(slot.Item);

            scene.StartBattle();
            // The game state is set by hand here, as the test expects the hammer in the slot once
            // the state is card battle.
            Singleton<GameFlowManager>.Instance.CurrentGameState = GameState.CardBattle;
            Assert.IsType<HammerItem>(slot.Item);
            Assert.Equal("Hammer", slot.Item.Data.name);
            Assert.Contains(slot, ItemsManager.Instance.Slots);

            PlayableCard own = scene.PutCard("Automaton", scene.PlayerSlots[1]);
            scene.Click(slot);
            // The target slot is clicked only once the view has moved to the board.
            EngineHost.RunUntil(() => Singleton<ViewManager>.Instance.CurrentView == View.Board, 600);
            EngineHost.RunSeconds(0.5f);
            scene.Click(scene.PlayerSlots[1]);
            EngineHost.RunUntil(() => !slot.ActivatingItem, 600);
            EngineHost.RunSeconds(3f);
            // Unity's == treats a destroyed object as null, so the card's destruction is checked
            // with == rather than Assert.Null.
            Assert.True(own == null);
            Assert.Null(scene.PlayerSlots[1].Card);
            Assert.IsType<HammerItem>(slot.Item);
            // The hammer is not used up: it is still in the slot and the slot is still enabled.
            Assert.True(slot.Enabled);

            // This table has no map for the flow manager to return to after the battle.
            Object.DestroyImmediate(Singleton<GameFlowManager>.Instance.gameObject);
            scene.PutCard("Automaton", scene.PlayerSlots[0], i => i.Mods.Add(new CardModificationInfo(3, 0)));
            scene.RingBell();
            // The battle is played out after the bell until the turn manager reports that the game
            // has ended.
            scene.RunUntil(() => scene.Turns.GameEnded, 6000);
            EngineHost.RunSeconds(1f);
            // Again Unity's == null, which also holds for an item that has been destroyed.
            Assert.True(slot.Item == null);
            AssertNoEngineErrors();
        }
    }
}
