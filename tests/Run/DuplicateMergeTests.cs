/*
 * Runs the duplicate merge node with and without a duplicate pair in the deck. With two wolves,
 * the node enters the special card sequence and the merge slot offers the pair. After the pair is
 * confirmed, the deck keeps one wolf in the first wolf's place, and that wolf carries a
 * duplicate-merge mod. With no duplicates, the node instead lays out three deck cards, and
 * clicking one adds a second copy without teaching the merge mechanic.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class DuplicateMergeTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public DuplicateMergeTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

        [Fact]
        public void TwoCopiesMergeIntoOneCardWithTheSecondsPowerAndHealth()
        {
            BattleScene.SetDeck("Stoat", "Wolf", "Snapper", "Wolf");
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            scene.StartNode(new DuplicateMergeNodeData());
            TableScene.RunClickingThrough(() => scene.Flow.CurrentGameState == GameState.SpecialCardSequence && scene.MergeSlot.Enabled);
            scene.Click(scene.MergeSlot);
            // The null-conditional check waits until a pair exists and is enabled, since the pair
            // object may not have been created yet.
            TableScene.RunClickingThrough(() => scene.PairArray.GetComponentInChildren<SelectableCardPair>()?.Enabled == true);
            SelectableCardPair pair = scene.PairArray.GetComponentInChildren<SelectableCardPair>();
            Assert.Equal("Wolf", pair.LeftCard.Info.name);
            Assert.Equal("Wolf", pair.RightCard.Info.name);
            scene.Click(pair);
            TableScene.RunClickingThrough(() => scene.ConfirmStone.Enabled);
            scene.Click(scene.ConfirmStone);
            TableScene.RunClickingThrough(() => scene.Flow.CurrentGameState == GameState.Map && !scene.Flow.Transitioning && scene.Map.FullyUnrolled);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            // The later wolf is gone and the earlier one stays at index 1, so the other cards keep
            // their order.
            Assert.Equal("Stoat,Wolf,Snapper", string.Join(",", RunState.DeckList.ConvertAll(c => c.name)));
            CardInfo merged = RunState.DeckList[1];
            Assert.Equal(6, merged.Attack);
            Assert.Equal(4, merged.Health);
            // Only the duplicate-merge flag on one of the merged card's mods is checked, not what
            // else that mod holds.
            Assert.Contains(merged.Mods, m => m.fromDuplicateMerge);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.DuplicateMerge));
            AssertNoEngineErrors();
        }

        [Fact]
        public void WithoutPairsTheDoctorOffersACopyOfADeckCard()
        {
            BattleScene.SetDeck("Stoat", "Wolf", "Snapper");
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            scene.StartNode(new DuplicateMergeNodeData());
            // Without a pair, the three offered cards appear under the Merge anchor instead of the
            // merge slot.
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(scene.Merge).Count == 3);
            SelectableCard offered = TableScene.EnabledCards(scene.Merge)[0];
            string name = offered.Info.name;
            scene.Click(offered);
            TableScene.RunClickingThrough(() => scene.Flow.CurrentGameState == GameState.Map && !scene.Flow.Transitioning && scene.Map.FullyUnrolled);

            Assert.Equal(4, RunState.DeckList.Count);
            // The deck grows from three to four, and the chosen name now occurs twice.
            Assert.Equal(2, RunState.DeckList.FindAll(c => c.name == name).Count);
            // Handing out a copy does not count as learning the merge mechanic.
            Assert.False(ProgressionData.LearnedMechanic(MechanicsConcept.DuplicateMerge));
            AssertNoEngineErrors();
        }
    }
}
