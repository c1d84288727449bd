/*
 * Tests the damage race special battle on the Part 3 table. StartRace fills the deck with eight
 * Automatons, clears rigged draws, starts a battle whose node names DamageRaceBattleSequencer and
 * waits for the player's turn. One case places a single attacker and passes turns until the game
 * ends; the other places nothing and expects a loss on turn six with the countdown at 0.
 */
using DiskCardGame;
using Tests.Battle;
using Xunit;

namespace Tests.Bosses
{
    public class DamageRaceTests : EngineTest
    {
        private static Part3Table StartRace()
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            Part3Table table = Part3Table.Build();
            CardBattleNodeData node = new CardBattleNodeData();
            node.specialBattleId = "DamageRaceBattleSequencer";
            table.Scene.StartBattle(node, false);
            BossTable.Until(() => table.Scene.PlayerCanAct);
            return table;
        }

        /// <summary>
        /// Twelve damage within six opponent upkeeps wins; the meter counts up to twelve.
        /// </summary>
        [Theory]
        [InlineData(12, 1)]
        [InlineData(4, 3)]
        public void TwelveDamageBeforeTheCountdownEndsWins(int attack, int turns)
        {
            Part3Table table = StartRace();
            BattleScene scene = table.Scene;
            Assert.IsType<DamageRaceOpponent>(scene.Turns.Opponent);
            // The chosen slot faces an empty opponent slot that no queued card targets, so the
            // attack is unblocked when the test starts.
            CardSlot slot = scene.PlayerSlots.Find(s => s.opposingSlot.Card == null && !scene.Turns.Opponent.QueuedSlots.Contains(s.opposingSlot));
            // The InlineData pairs expect the card to deal the given attack each turn. With attack
            // 12, one turn reaches twelve damage; with attack 4, it takes three turns (4, 8, 12).
            scene.PutCard("Automaton", slot, i => i.Mods.Add(new CardModificationInfo(attack - 2, 10)));
            new BossTable { Scene = scene }.PassTurnsUntil(() => scene.Turns.GameEnded);

            Assert.True(scene.Turns.PlayerWon);
            Assert.Equal(turns, scene.Turns.TurnNumber);
            // After the win every race cell is disabled.
            Assert.All(table.RaceCells, c => Assert.False(c.enabled));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheSixthOpponentUpkeepWithoutTwelveDamageLoses()
        {
            Part3Table table = StartRace();
            BattleScene scene = table.Scene;
            new BossTable { Scene = scene }.PassTurnsUntil(() => scene.Turns.GameEnded, 10);

            Assert.True(scene.Turns.GameEnded);
            Assert.False(scene.Turns.PlayerWon);
            Assert.Equal(6, scene.Turns.TurnNumber);
            Assert.Equal("0", table.Countdown.text);
            AssertNoEngineErrors();
        }
    }
}
