/*
 * Drives card-choice nodes through the table scene after a post-tutorial run has started, and
 * checks that the picked card is added to the end of the run's deck and that the matching mechanic
 * is marked learned. Each test first records the deck size back on the map. It then starts a node
 * and waits until three selectable cards exist and the first is enabled. Finally it clicks its way
 * to a pick and returns to the map before asserting.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class CardChoiceTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public CardChoiceTests(ITestOutputHelper output)
        {
            this.output = output;
            // xUnit builds a new instance for each test method, so every test here begins with its
            // own freshly started run.
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void ChoiceNodeOffersThreeCardsAndThePickedOneJoinsTheDeck()
        {
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            int deckSize = RunState.DeckList.Count;

            scene.StartNode(new CardChoicesNodeData());
            // The wait ends only when all three cards exist and are clickable; clicking earlier
            // could hit a card still being dealt.
            EngineHost.RunUntil(() => scene.CardChoices.GetComponentsInChildren<SelectableCard>().Length == 3 && scene.CardChoices.GetComponentInChildren<SelectableCard>().Enabled, 600);
            SelectableCard[] offered = scene.CardChoices.GetComponentsInChildren<SelectableCard>();
            Assert.Equal(3, offered.Length);
            string picked = offered[1].Info.name;
            scene.Click(offered[1]);
            scene.RunUntilBackOnMap();
            // Engine errors are written to the test output before the asserts, so a failing run
            // still shows what went wrong.
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            Assert.Equal(deckSize + 1, RunState.DeckList.Count);
            // The picked card is expected at index deckSize, one past the old end, so the pick is
            // appended rather than inserted.
            Assert.Equal(picked, RunState.DeckList[deckSize].name);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.CardChoice));
            Assert.Equal(GameState.Map, scene.Flow.CurrentGameState);
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void CostChoicesStartFaceDownAndOneIsTakenOnlyOnceAllAreTurnedOver()
        {
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            int deckSize = RunState.DeckList.Count;

            scene.StartNode(new CardChoicesNodeData { choicesType = CardChoicesType.Cost });
            EngineHost.RunUntil(() => scene.CardChoices.GetComponentsInChildren<SelectableCard>().Length == 3 && scene.CardChoices.GetComponentInChildren<SelectableCard>().Enabled, 600);
            SelectableCard[] offered = scene.CardChoices.GetComponentsInChildren<SelectableCard>();
            Assert.All(offered, c => Assert.True(c.FaceDown));

            scene.Click(offered[0]);
            // One click on a face-down cost card turns it over without taking it.
            Assert.False(offered[0].Flipped);
            CardChoice choice = offered[0].ChoiceInfo;
            // A bone choice only needs the card to cost some bones, while a blood choice must cost
            // exactly the offered amount.
            Assert.True(choice.resourceType == ResourceType.Bone ? offered[0].Info.BonesCost > 0 : offered[0].Info.BloodCost == choice.resourceAmount);
            string turned = offered[0].Info.name;
            scene.Click(offered[0], 30);
            // Clicking the turned card again takes nothing while the other two are still face
            // down.
            Assert.Equal(deckSize, RunState.DeckList.Count);

            scene.Click(offered[1]);
            scene.Click(offered[2]);
            // With all three turned over, the same click on the first card now takes it.
            scene.Click(offered[0]);
            scene.RunUntilBackOnMap();

            Assert.Equal(deckSize + 1, RunState.DeckList.Count);
            Assert.Equal(turned, RunState.DeckList[deckSize].name);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.CostBasedCardChoice));
            AssertNoEngineErrors();
        }
    }
}
