/*
 * Plays the first Part 3 special battle and checks its lane tutorial. Start gives the player six
 * Automatons, clears the rigged draws, builds a Part3Table and starts a battle with the given
 * special battle id on the DamageRace_1 blueprint. The test records every text shown and checks
 * that the lane line appears exactly once by the third turn.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Xunit;

namespace Tests.Bosses
{
    public class Part3SpecialBattleTests : EngineTest
    {
        private static Part3Table Start(string specialBattleId)
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            Part3Table table = Part3Table.Build();
            CardBattleNodeData node = new CardBattleNodeData();
            node.specialBattleId = specialBattleId;
            node.blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part3/DamageRace_1");
            table.Scene.StartBattle(node, false);
            return table;
        }

        [Fact]
        public void FirstPart3BattleExplainsTheLanesOnTheFirstUpkeepOnly()
        {
            List<string> lines = BossTable.RecordTexts();
            Part3Table table = Start("Part3Battle1Sequencer");
            // A BossTable wrapped around this scene gives access to PassTurnsUntil.
            new BossTable { Scene = table.Scene }.PassTurnsUntil(() => table.Scene.Turns.TurnNumber == 3 && table.Scene.PlayerCanAct);

            Assert.Equal(1, lines.FindAll(l => l == "EACH CARD ATTACKS THE LANE IN FRONT OF IT.").Count);
            AssertNoEngineErrors();
        }
    }
}
