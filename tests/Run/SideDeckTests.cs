/*
 * Checks the side deck that a battle's piles build in Part 1 and Part 3. SideDeck starts a battle,
 * reads the side deck pile's private card list, and returns sorted names, each tagged "+Sharp" if
 * the card has Sharp. Sorting makes the comparisons independent of shuffle order.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class SideDeckTests : EngineTest
    {
        private static List<string> SideDeck(BattleScene scene)
        {
            // The battle is started without running to the main phase; the helper waits only until
            // the side deck pile exists.
            scene.StartBattle(untilMainPhase: false);
            EngineHost.RunUntil(() => scene.Piles.SideDeck != null);
            List<string> names = Get<List<CardInfo>>(scene.Piles.SideDeck, "cards").ConvertAll(c => c.name + (c.HasAbility(Ability.Sharp) ? "+Sharp" : ""));
            names.Sort();
            return names;
        }

        [Theory]
        [InlineData(false, "Squirrel")]
        [InlineData(true, "Bee")]
        public void ThePart1SideDeckIsTenSquirrelsOrTenBeesOnceTheBeeFigurineIsFound(bool beeFound, string card)
        {
            if (beeFound)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.BeeFigurineFound);
            }
            BattleScene scene = BattleScene.Build();

            Assert.Equal(new List<string>(System.Linq.Enumerable.Repeat(card, 10)), SideDeck(scene));
            // The squirrel figurine on the side pile is visible only while the bee figurine is not
            // found.
            Assert.Equal(!beeFound, scene.SidePile.transform.Find("SquirrelFigurine").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ThePart3SideDeckIsTenVesselsInTheChosenGemColoursWithTheirSideDeckSigils()
        {
            // Five Automatons fill the Part 3 deck before the Part 3 cabin scene is built.
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            StoryEventsData.SetEventCompleted(StoryEvent.GemsModuleFetched);
            // The counts total 10. The assertions expect the 4 in the middle to appear as orange
            // vessels and the two 3s as blue and green.
            Part3SaveData.Data.deckGemsDistribution = new[] { 3, 4, 3 };
            // Adding Sharp to the side deck abilities makes every vessel carry it, so each
            // expected name ends in "+Sharp".
            Part3SaveData.Data.sideDeckAbilities.Add(Ability.Sharp);
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            BattleScene scene = BattleScene.BuildScene("Part3_Cabin");

            List<string> side = SideDeck(scene);
            Assert.Equal(3, side.FindAll(n => n == "EmptyVessel_BlueGem+Sharp").Count);
            Assert.Equal(3, side.FindAll(n => n == "EmptyVessel_GreenGem+Sharp").Count);
            Assert.Equal(4, side.FindAll(n => n == "EmptyVessel_OrangeGem+Sharp").Count);
            AssertNoEngineErrors();
        }
    }
}
