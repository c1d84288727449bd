/*
 * Plays the Photographer boss on a Part3Table. Start gives the player eight Automatons, clears the
 * rigged draws, starts the boss battle and waits until the player can act. UseDrone waits for the
 * drone's UI to appear, checks that the named button is active, clicks it, clears the stored
 * pointer hit and then waits for the player's draw phase. The tests check that a snapshot of the
 * board is restored on the next visit and that phase two puts holograms opposite the player's
 * cards.
 */
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class PhotographerTests : EngineTest
    {
        private static Part3Table Start()
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            Part3Table table = Part3Table.Build();
            table.Scene.StartBattle(BossTable.BossNode(Opponent.Type.PhotographerBoss), false);
            BossTable.Until(() => table.Scene.PlayerCanAct);
            return table;
        }

        private static void UseDrone(BattleScene scene, string button)
        {
            BossTable.Until(() => Object.FindObjectOfType<PhotographerUI>() != null);
            PhotographerUI ui = Object.FindObjectOfType<PhotographerUI>();
            Component target = ui.transform.Find(button);
            Assert.True(target.gameObject.activeSelf);
            scene.Click(target);
            // The stored pointer hit is cleared after the click, so the hit does not carry over to
            // later steps.
            Physics.PointerHit = null;
            BossTable.Until(() => scene.Turns.IsPlayerDrawPhase);
        }

        [Fact]
        public void FromTurnTwoTheDroneSnapsTheBoardOnceAndTheNextVisitRestoresIt()
        {
            Part3Table table = Start();
            BattleScene scene = table.Scene;
            Assert.IsType<PhotographerBossOpponent>(scene.Turns.Opponent);
            scene.PutCard("Thickbot", scene.PlayerSlots[0]);
            scene.RingBell();
            UseDrone(scene, "boardButton");
            scene.DrawFrom(scene.Pile);

            scene.PutCard("Thickbot", scene.PlayerSlots[3]);
            scene.RingBell();
            // The restore brings back the board from the snapshot: the Thickbot in slot 0 returns
            // and the one played in slot 3 after the snapshot is gone.
            UseDrone(scene, "restoreButton");

            Assert.Equal("Thickbot", scene.PlayerSlots[0].Card.Info.name);
            Assert.Null(scene.PlayerSlots[3].Card);
            AssertNoEngineErrors();
        }

        [Fact]
        public void PhaseTwoPutsAHologramTreeOppositeEachPlayerCard()
        {
            Part3Table table = Start();
            BattleScene scene = table.Scene;
            scene.PutCard("Thickbot", scene.PlayerSlots[1]);
            scene.PutCard("Thickbot", scene.PlayerSlots[2]);
            // The damage sequence is run directly instead of through combat; the wait then ends
            // once the boss is down to one life.
            scene.Run(Singleton<LifeManager>.Instance.ShowDamageSequence(5, 5, false));
            BossTable.Until(() => scene.Turns.Opponent.NumLives == 1 && (scene.Turns.IsPlayerDrawPhase || Object.FindObjectOfType<PhotographerUI>() != null));

            // Thickbots are in slots 1 and 2, so holograms are expected only there, with slots 0
            // and 3 empty.
            Assert.Equal(new[] { null, "Tree_Hologram", "Tree_Hologram", null }, scene.OpponentSlots.ConvertAll(s => s.Card == null ? null : s.Card.Info.name));
            Assert.Equal("PhotographerBossP2", scene.Turns.Opponent.Blueprint.name);
            AssertNoEngineErrors();
        }
    }
}
