/*
 * Starts a Trapper/Trader boss battle after adding a chosen number of past runs to the save file,
 * then lets the player's first attack take a life. With two past runs, phase two shows four
 * offered cards, returns the played pelt to the hand and lets the pelt buy one offer. With zero or
 * one past run, phase two instead fills every opponent lane with Grizzlies and shows no offers.
 * StartAndTakeALife does the shared opening and returns right after the bell, so each test waits
 * for its own phase-two state.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class TrapperTraderTests : EngineTest
    {
        private static BossTable StartAndTakeALife(int pastRuns)
        {
            // Each past run is a fresh RunState appended to the save file; the tests vary only how
            // many are added.
            for (int i = 0; i < pastRuns; i++)
            {
                SaveManager.SaveFile.pastRuns.Add(new RunState());
            }
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel");
            BossTable table = BossTable.Build();
            BattleScene scene = table.Scene;
            scene.StartBattle(BossTable.BossNode(Opponent.Type.TrapperTraderBoss), false);
            BossTable.Until(() => scene.PlayerCanAct);

            // The opening board, lane by lane, with null for the empty lane 1.
            Assert.Equal(new[] { "TrapFrog", null, "TrapFrog", "Trap" }, scene.OpponentSlots.ConvertAll(s => s.Card == null ? null : s.Card.Info.name));
            // The Grizzly in lane 1 faces the one empty opponent lane, and the Hare pelt sits in
            // lane 0 opposite a TrapFrog.
            scene.PutCard("PeltHare", scene.PlayerSlots[0]);
            scene.PutCard("Grizzly", scene.PlayerSlots[1]);
            scene.RingBell();
            return table;
        }

        [Fact]
        public void PhaseTwoReturnsPlayedPeltsAndAHarePeltBuysAnOffer()
        {
            BossTable table = StartAndTakeALife(2);
            BattleScene scene = table.Scene;
            // Waits until exactly four offered cards exist in the scene.
            BossTable.Until(() => Object.FindObjectsOfType<SelectableCard>().Length == 4);

            Assert.Equal(1, scene.Turns.Opponent.NumLives);
            Assert.All(scene.OpponentSlots, s => Assert.Null(s.Card));
            Assert.Null(scene.PlayerSlots[0].Card);
            Assert.NotNull(scene.HandCard("PeltHare"));

            // The first offer found is taken, and its name is read before the click, so the hand
            // can be checked for it afterwards.
            SelectableCard offer = Object.FindObjectsOfType<SelectableCard>()[0];
            string offered = offer.Info.name;
            // The pointer is aimed at the offer's collider, and the Mouse0 tap then acts as a
            // click on it.
            Physics.PointerHit = offer.GetComponent<Collider>();
            Input.TapKey(KeyCode.Mouse0);
            BossTable.Until(() => scene.Turns.IsPlayerDrawPhase);

            // The pelt has left the hand as the price, the bought card is in the hand, and the
            // offers are all gone.
            Assert.Null(scene.HandCard("PeltHare"));
            Assert.NotNull(scene.HandCard(offered));
            Assert.Empty(Object.FindObjectsOfType<SelectableCard>());
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void WithAtMostOnePastRunPhaseTwoIsTheBearGlitch(int pastRuns)
        {
            BossTable table = StartAndTakeALife(pastRuns);
            BattleScene scene = table.Scene;
            // Waits for the lost life and for the next draw phase together.
            BossTable.Until(() => scene.Turns.Opponent.NumLives == 1 && scene.Turns.IsPlayerDrawPhase);

            Assert.All(scene.OpponentSlots, s => Assert.Equal("Grizzly", s.Card.Info.name));
            Assert.Empty(Object.FindObjectsOfType<SelectableCard>());
            AssertNoEngineErrors();
        }
    }
}
