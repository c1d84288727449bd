/*
 * Drives a rare card choice node on the built table, from dealing the three face-down rares to the
 * picked card joining the deck. The constructor starts a post-tutorial run before each test, and
 * the test returns to the map before starting the node.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class RareChoiceTests : EngineTest
    {
        public RareChoiceTests()
        {
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void ThreeFaceDownRaresAreDealtAndTheTurnedAndPickedOneJoinsTheDeck()
        {
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            // The deck size before the node marks where the taken card should land, since it is
            // appended at that index.
            int deckSize = RunState.DeckList.Count;
            scene.StartNode(new ChooseRareCardNodeData());
            // The rare cards are made clickable by turning their colliders on.
            System.Func<List<SelectableCard>> clickable = () => new List<SelectableCard>(scene.RareBox.GetComponentsInChildren<SelectableCard>()).FindAll(c => c.GetComponent<Collider>().enabled);
            TableScene.RunClickingThrough(() => clickable().Count == 3);
            List<SelectableCard> rares = clickable();
            Assert.All(rares, c => Assert.True(c.FaceDown));
            Assert.All(rares, c => Assert.Contains(CardMetaCategory.Rare, c.Info.metaCategories));
            // A card is taken only once none of the others is still face down.
            scene.Click(rares[2]);
            // A second click on the turned card still takes nothing while the other two are face
            // down, as the unchanged deck count shows.
            scene.Click(rares[2]);
            Assert.Equal(deckSize, RunState.DeckList.Count);
            scene.Click(rares[0]);
            scene.Click(rares[1]);
            scene.Click(rares[2]);
            // Waits up to 600 frames for the deck to grow.
            EngineHost.RunUntil(() => RunState.DeckList.Count > deckSize, 600);

            Assert.Equal(rares[2].Info.name, RunState.DeckList[deckSize].name);
            Assert.True(scene.RunUntilBackOnMap());
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.RareCards));
            AssertNoEngineErrors();
        }
    }
}
