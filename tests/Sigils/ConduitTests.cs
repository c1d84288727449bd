/*
 * Tests conduit circuits on a Part 3 board. The constructor loads Part3_CardBattle and builds a
 * fresh board for each test, and Conduit places a LeapBot carrying a given conduit sigil on either
 * side. Two conduits in one row mark the slots between them as a circuit. Tests then place cards
 * or fire end-of-turn triggers and deaths, and check buffs, energy, healing, spawns and draws.
 */
using System.Linq;
using DiskCardGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Sigils
{
    public class ConduitTests : EngineTest
    {
        private readonly SigilBoard scene;

        public ConduitTests()
        {
            // The scene is loaded before Build, so every test starts on Part 3 rules unless it
            // loads another scene itself.
            SceneManager.LoadScene("Part3_CardBattle");
            scene = SigilBoard.Build();
        }

        private PlayableCard Conduit(Ability ability, int slot, bool player = true)
        {
            return scene.Place(SigilBoard.CardWith("LeapBot", ability), (player ? scene.PlayerSlots : scene.OpponentSlots)[slot]);
        }

        [Fact]
        public void FirstConduitAddsOneCircuitManagerToTheBoardAndCleanUpRemovesIt()
        {
            Conduit(Ability.ConduitNull, 0);
            Conduit(Ability.ConduitNull, 3);

            // Both conduits share one ConduitCircuitManager. Only slots 1 and 2, strictly between
            // the conduits, count as inside, and the opponent row has no circuit.
            Assert.Single(scene.Board.GetComponents<ConduitCircuitManager>());
            Assert.Equal(new[] { false, true, true, false }, scene.PlayerSlots.Select(s => s.WithinConduitCircuit).ToArray());
            Assert.All(scene.OpponentSlots, s => Assert.False(s.WithinConduitCircuit));

            SigilBoard.Run(scene.Board.CleanUp());
            // Unity destroys components at the end of a frame, so one frame must pass before the
            // manager is gone.
            EngineHost.RunFrame();

            Assert.Null(scene.Board.GetComponent<ConduitCircuitManager>());
            AssertNoEngineErrors();
        }

        /// <summary>
        /// A buff conduit in slot 0 and a plain one in slot 2 lift a Stoat in slot 1 from 1 attack
        /// to 2. With two plain conduits, or with the Stoat outside in slot 3, it stays at 1.
        /// </summary>
        [Theory]
        [InlineData(Ability.ConduitBuffAttack, 1, 2)]
        [InlineData(Ability.ConduitNull, 1, 1)]
        [InlineData(Ability.ConduitBuffAttack, 3, 1)]
        public void BuffConduitsAddOneAttackEachInsideTheirCircuit(Ability ability, int stoatSlot, int attack)
        {
            Conduit(ability, 0);
            Conduit(Ability.ConduitNull, 2);
            PlayableCard stoat = scene.Place("Stoat", scene.PlayerSlots[stoatSlot]);

            Assert.Equal(attack, stoat.Attack);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ConduitBuffIsNotGivenOutsidePartsTwoAndThree()
        {
            // Loads the Part 1 cabin and builds a second board there, where buff conduits give no
            // bonus.
            SceneManager.LoadScene("Part1_Cabin");
            SigilBoard part1 = SigilBoard.Build();
            part1.Place(SigilBoard.CardWith("LeapBot", Ability.ConduitBuffAttack), part1.PlayerSlots[0]);
            part1.Place(SigilBoard.CardWith("LeapBot", Ability.ConduitBuffAttack), part1.PlayerSlots[2]);

            Assert.Equal(1, part1.Place("Stoat", part1.PlayerSlots[1]).Attack);
            AssertNoEngineErrors();
        }

        [Fact]
        public void PlayingTheCardThatCompletesAnEnergyCircuitRefillsEnergyAndSavesItsCost()
        {
            Conduit(Ability.ConduitEnergy, 0);
            // After adding 4 and spending 3, 1 energy is left. Playing the LeapBot that closes the
            // circuit at slot 3 leaves 4, and a later spend of 2 then works as usual, leaving 2.
            scene.AddEnergy(4);
            SigilBoard.Run(scene.Resources.SpendEnergy(3));
            SigilBoard.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(SigilBoard.CardWith("LeapBot", Ability.ConduitNull), 0f));

            scene.Battle.PlayFromHand(scene.Hand.CardsInHand[0], scene.PlayerSlots[3]);

            Assert.Equal(4, scene.Resources.PlayerEnergy);
            SigilBoard.Run(scene.Resources.SpendEnergy(2));
            Assert.Equal(2, scene.Resources.PlayerEnergy);
            AssertNoEngineErrors();
        }

        [Fact]
        public void EnergyConduitIgnoresOpponentCards()
        {
            Conduit(Ability.ConduitEnergy, 0);
            Conduit(Ability.ConduitNull, 3);
            scene.AddEnergy(3);
            SigilBoard.Run(scene.Resources.SpendEnergy(1));
            SigilBoard.Run(scene.Resources.SpendEnergy(3));

            // A LeapBot entering opponent slot 1 must not refill the player's emptied pool, even
            // though slot 1 is inside the player's circuit.
            scene.Place("LeapBot", scene.OpponentSlots[1]);

            Assert.Equal(0, scene.Resources.PlayerEnergy);
            AssertNoEngineErrors();
        }

        [Fact]
        public void HealConduitHealsItsCircuitAtTheEndOfItsOwnersTurn()
        {
            Conduit(Ability.ConduitHeal, 0);
            Conduit(Ability.ConduitNull, 2);
            PlayableCard inside = scene.Place("Tree", scene.PlayerSlots[1]);
            PlayableCard outside = scene.Place("Tree", scene.PlayerSlots[3]);
            SigilBoard.Run(inside.TakeDamage(2, null));
            SigilBoard.Run(outside.TakeDamage(2, null));

            // With the last flag false, the damaged inside Tree is still at 1. Only the call with
            // the flag true heals it back to 3, while the outside Tree stays at 1.
            SigilBoard.Run(Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, true, false));
            Assert.Equal(1, inside.Health);
            SigilBoard.Run(Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, true, true));

            Assert.Equal(3, inside.Health);
            Assert.Equal(1, outside.Health);
            AssertNoEngineErrors();
        }

        [Fact]
        public void FactoryFillsEmptyCircuitSlotsWithLeapBots()
        {
            Conduit(Ability.ConduitFactory, 0, false);
            Conduit(Ability.ConduitNull, 3, false);
            scene.Place("Wolf", scene.OpponentSlots[2]);

            // The factory is on the opponent's side and fires on the call whose last flag is
            // false. Empty slot 1 inside its circuit gets an opponent-owned LeapBot, the Wolf
            // keeps slot 2, and the player row stays empty.
            SigilBoard.Run(Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, true, false));

            Assert.Equal(new[] { "LeapBot", "LeapBot", "Wolf", "LeapBot" }, scene.OpponentSlots.Select(s => s.Card.Info.name).ToArray());
            Assert.True(scene.OpponentSlots[1].Card.OpponentCard);
            Assert.All(scene.PlayerSlots, s => Assert.Null(s.Card));
            AssertNoEngineErrors();
        }

        [Fact]
        public void GemConduitSpawnsVesselsOfColoursNotYetOnItsSide()
        {
            Conduit(Ability.ConduitSpawnGems, 0);
            Conduit(Ability.ConduitNull, 3);
            scene.Place("EmptyVessel_GreenGem", scene.PlayerSlots[1]);

            SigilBoard.Run(Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, true, true));

            // Slot 2 is the only empty slot in the circuit. The green vessel already on this side
            // rules green out, leaving orange or blue.
            string spawned = scene.PlayerSlots[2].Card.Info.name;
            Assert.Contains(spawned, new[] { "EmptyVessel_OrangeGem", "EmptyVessel_BlueGem" });
            AssertNoEngineErrors();
        }

        [Fact]
        public void GemConduitPicksTheSameVesselForTheSameSeed()
        {
            string[] picks = new string[2];
            for (int i = 0; i < 2; i++)
            {
                SceneManager.LoadScene("Part3_CardBattle");
                EngineHost.RunFrame();
                // Each pass reloads the scene, gives it a frame, and sets the same save seed
                // before building, so both passes must pick the same vessel for slot 1.
                SaveManager.SaveFile.randomSeed = 1234;
                SigilBoard board = SigilBoard.Build();
                board.Place(SigilBoard.CardWith("LeapBot", Ability.ConduitSpawnGems), board.PlayerSlots[0]);
                board.Place(SigilBoard.CardWith("LeapBot", Ability.ConduitNull), board.PlayerSlots[2]);
                SigilBoard.Run(Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, true, true));
                picks[i] = board.PlayerSlots[1].Card.Info.name;
            }

            Assert.Equal(picks[0], picks[1]);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(3, 0)]
        public void CellDrawOnDeathDrawsOnlyInsideACircuit(int slot, int drawn)
        {
            Conduit(Ability.ConduitNull, 0);
            Conduit(Ability.ConduitNull, 2);
            // Slot 1 lies between the conduits in slots 0 and 2, so its death draws one card; from
            // slot 3 the death draws none.
            PlayableCard cell = scene.Place(SigilBoard.CardWith("Stoat", Ability.CellDrawRandomCardOnDeath), scene.PlayerSlots[slot]);

            SigilBoard.Run(cell.Die(false));

            Assert.Equal(drawn, scene.Hand.CardsInHand.Count);
            AssertNoEngineErrors();
        }
    }
}
