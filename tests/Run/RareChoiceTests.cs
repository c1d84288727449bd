using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class RareChoiceTests : RunTest
    {
        public RareChoiceTests()
        {
            MapTravelTests.StartPostTutorialRun();
        }

        [Theory]
        [InlineData(EyeballState.Missing, false)]
        [InlineData(EyeballState.Repaired, true)]
        public void ThreeFaceDownRaresAreDealtAndTheTurnedAndPickedOneJoinsTheDeck(EyeballState eye, bool backToMap)
        {
            RunState.Run.eyeState = eye;
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            int deckSize = RunState.DeckList.Count;
            scene.StartNode(new ChooseRareCardNodeData());
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(scene.RareBox).Count == 3);
            List<SelectableCard> rares = TableScene.EnabledCards(scene.RareBox);
            Assert.All(rares, c => Assert.True(c.FaceDown));
            Assert.All(rares, c => Assert.Contains(CardMetaCategory.Rare, c.Info.metaCategories));
            scene.Click(rares[2]);
            scene.Click(rares[2]);
            EngineHost.RunUntil(() => RunState.DeckList.Count > deckSize, 600);

            Assert.Equal(rares[2].Info.name, RunState.DeckList[deckSize].name);
            Assert.Equal(backToMap, scene.RunUntilBackOnMap());
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.RareCards));
            AssertNoEngineErrors();
        }
    }
}
