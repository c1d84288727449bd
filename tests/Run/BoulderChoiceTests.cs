/*
 * Checks the boulder node: it lays out three Boulder cards, and breaking one adds a single card to
 * the deck. A post-tutorial run starts before each test. The test returns to the map, chooses a
 * save seed that gives the wanted roll, runs the node by clicking, and checks the card added to
 * the end of the deck.
 */
using System.Collections.Generic;
using DiskCardGame;
using Xunit;

namespace Tests.Run
{
    public class BoulderChoiceTests : EngineTest
    {
        public BoulderChoiceTests()
        {
            MapTravelTests.StartPostTutorialRun();
        }

        [Theory]
        [InlineData(true, "PeltGolden")]
        [InlineData(false, "Ant")]
        public void StruckBoulderGivesAGoldenPeltOnAHighSeededRollElseAnInsect(bool gold, string expected)
        {
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            int deckSize = RunState.DeckList.Count;
            // A save seed whose node seed rolls above 0.66 (gold) or not.
            while (SeededRandom.Value(SaveManager.SaveFile.GetCurrentRandomSeed()) > 0.66f != gold)
            {
                // The save seed is raised until the node's roll lands on the wanted side of 0.66,
                // so the result is fixed before the node starts.
                SaveManager.SaveFile.randomSeed++;
            }

            scene.StartNode(new BoulderChoiceNodeData());
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(scene.Boulders).Count == 3);
            List<SelectableCard> boulders = TableScene.EnabledCards(scene.Boulders);
            Assert.All(boulders, b => Assert.Equal("Boulder", b.Info.name));
            // Clicking the third boulder leaves only one enabled. Clicking that one as well ends
            // the node.
            scene.Click(boulders[2]);
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(scene.Boulders).Count == 1);
            scene.Click(TableScene.EnabledCards(scene.Boulders)[0]);
            scene.RunUntilBackOnMap();

            // Exactly one card is added, and it is at the end of the deck.
            Assert.Equal(deckSize + 1, RunState.DeckList.Count);
            Assert.Equal(expected, RunState.DeckList[deckSize].name);
            AssertNoEngineErrors();
        }
    }
}
