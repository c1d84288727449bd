/*
 * Checks the woodcarver's totem node against what the run already owns. Each test starts a
 * post-tutorial run and sets the owned tops, bottoms or learned abilities. It opens the node
 * through Open, clicks through the offers and the totem slot, then checks the run's totems, pieces
 * and deck. Some tests write engine errors to the test output so a failed wait can be traced.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class BuildTotemTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public BuildTotemTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

        /// <summary>
        /// Builds the table, returns to the map and starts a fresh totem node. Callers then click
        /// through its offers.
        /// </summary>
        private static TableScene Open()
        {
            TableScene scene = TableScene.Build();
            scene.RunUntilBackOnMap();
            scene.StartNode(new BuildTotemNodeData());
            return scene;
        }

        [Fact]
        public void OnePieceIsTakenAndWithOneTopAndOneBottomTheTotemAssemblesItself()
        {
            RunState.Run.totemTops.Clear();
            RunState.Run.totemBottoms.Add(Ability.Sharp);
            TableScene scene = Open();
            // The wait also ends once any engine error is logged, so errors are printed instead of
            // the wait running on.
            TableScene.RunClickingThrough(() => scene.PieceSlots.TrueForAll(s => s.Enabled && s.Item != null) || EngineHost.Errors.Count > 0);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());
            // No tops yet: two tops and one bottom are offered.
            List<SelectableItemSlot> tops = scene.PieceSlots.FindAll(s => s.Item.Data is TotemTopData);
            Assert.Equal(2, tops.Count);
            // The tribe of the first top offered is kept so the built totem can be matched to the
            // choice.
            Tribe picked = ((TotemTopData)tops[0].Item.Data).prerequisites.tribe;

            scene.Click(tops[0]);
            TableScene.RunClickingThrough(() => scene.CompleteTotemSlot.Item != null);
            scene.Click(scene.CompleteTotemSlot);
            scene.RunUntilBackOnMap();
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            // With the new top and the one owned bottom, exactly one totem is built, joining the
            // picked tribe to Sharp.
            TotemDefinition totem = Assert.Single(RunState.Run.totems);
            Assert.Equal(picked, totem.tribe);
            Assert.Equal(Ability.Sharp, totem.ability);
            // The picked tribe is now the only top in the run, since tops were cleared at the
            // start.
            Assert.Equal(new List<Tribe> { picked }, RunState.Run.totemTops);
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void AFullInventoryGetsAnAmalgamWithASigilThenThePlayerAssemblesTheTotem()
        {
            // Two tops and two bottoms fill the inventory, so the node offers an Amalgam card
            // instead of a new piece.
            RunState.Run.totemTops.AddRange(new[] { Tribe.Bird, Tribe.Canine });
            RunState.Run.totemBottoms.AddRange(new[] { Ability.Sharp, Ability.Evolve });
            int deckSize = RunState.DeckList.Count;
            TableScene scene = Open();
            TableScene.RunClickingThrough(() => Object.FindObjectOfType<SelectableCard>()?.Info != null);
            SelectableCard amalgam = Object.FindObjectOfType<SelectableCard>();
            Assert.Equal("Amalgam", amalgam.Info.name);
            scene.Click(amalgam);
            TableScene.RunClickingThrough(() => scene.InventorySlots.TrueForAll(s => s.Enabled));
            EngineHost.RunFrames(10);

            // From the inventory the player picks the Canine top and then the Evolve bottom. Each
            // Find looks at the data type first, so a slot holding the other kind of piece is
            // skipped.
            scene.Click(scene.InventorySlots.Find(s => (s.Item.Data as TotemTopData)?.prerequisites.tribe == Tribe.Canine));
            scene.Click(scene.InventorySlots.Find(s => (s.Item.Data as TotemBottomData)?.effectParams.ability == Ability.Evolve));
            TableScene.RunClickingThrough(() => scene.CompleteTotemSlot.Item != null);
            scene.Click(scene.CompleteTotemSlot);
            scene.RunUntilBackOnMap();

            Assert.Equal(deckSize + 1, RunState.DeckList.Count);
            CardInfo added = RunState.DeckList[deckSize];
            Assert.Equal("Amalgam", added.name);
            // The Amalgam added to the end of the deck carries exactly one ability.
            Assert.Single(added.Abilities);
            TotemDefinition totem = Assert.Single(RunState.Run.totems);
            Assert.Equal(Tribe.Canine, totem.tribe);
            Assert.Equal(Ability.Evolve, totem.ability);
            AssertNoEngineErrors();
        }

        [Fact]
        public void UntilTotemsAreLearnedTheOfferIsThreeLearnedModularBottomsThenThreeTops()
        {
            // Removing BuildingTotems makes the run count as not yet knowing totems. Three
            // abilities are then learned so three bottoms can be offered.
            ProgressionData.Data.learnedMechanics.Remove(MechanicsConcept.BuildingTotems);
            ProgressionData.SetAbilityLearned(Ability.Sharp);
            ProgressionData.SetAbilityLearned(Ability.Evolve);
            ProgressionData.SetAbilityLearned(Ability.Deathtouch);
            TableScene scene = Open();
            TableScene.RunClickingThrough(() => scene.PieceSlots.TrueForAll(s => s.Enabled && s.Item != null));

            List<Ability> bottoms = scene.PieceSlots.ConvertAll(s => ((TotemBottomData)s.Item.Data).effectParams.ability);
            // Every offered bottom must be both learned and in the Part1Modular category, and the
            // set check shows all three are different.
            Assert.All(bottoms, a => Assert.True(ProgressionData.LearnedAbility(a) && AbilitiesUtil.GetInfo(a).metaCategories.Contains(AbilityMetaCategory.Part1Modular)));
            Assert.Equal(3, new HashSet<Ability>(bottoms).Count);
            scene.Click(scene.PieceSlots[0]);
            scene.RunUntilBackOnMap();
            // Taking one bottom stores it alone, and no totem is built yet without a top.
            Assert.Equal(new List<Ability> { bottoms[0] }, RunState.Run.totemBottoms);
            Assert.Empty(RunState.Run.totems);

            // The first offer is kept so the next wait only ends when every slot holds a new item.
            // All of those items must be tops.
            List<Item> firstOffer = scene.PieceSlots.ConvertAll(s => s.Item);
            scene.StartNode(new BuildTotemNodeData());
            TableScene.RunClickingThrough(() => scene.PieceSlots.TrueForAll(s => s.Enabled && s.Item != null && !firstOffer.Contains(s.Item)));
            Assert.All(scene.PieceSlots, s => Assert.IsType<TotemTopData>(s.Item.Data));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// With the five beast tops owned (the scene's inventory widened to six) only a Squirrel
        /// top is left, offered once its head has been discovered.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheSquirrelTopIsOfferedOnlyAfterTheSquirrelHeadIsDiscovered(bool discovered)
        {
            if (discovered)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.SquirrelHeadDiscovered);
            }
            RunState.Run.totemTops.AddRange(new[] { Tribe.Bird, Tribe.Canine, Tribe.Hooved, Tribe.Insect, Tribe.Reptile });
            ProgressionData.SetAbilityLearned(Ability.Sharp);
            TableScene scene = TableScene.Build(s =>
            {
                // Adds slots 4 and 5 at x = 2 and x = 3 (-2 + i), so the inventory has six places.
                for (int i = 4; i < 6; i++)
                {
                    s.InventorySlots.Add(TableScene.ItemSlot("InventorySlot" + i, s.Woodcarver.transform, new Vector3(-2f + i, 0f, -2f)));
                }
            });
            scene.RunUntilBackOnMap();
            scene.StartNode(new BuildTotemNodeData());
            TableScene.RunClickingThrough(() => scene.PieceSlots.Exists(s => s.Enabled && s.Item != null));

            // Two more seconds let the whole offer finish before it is searched for a Squirrel
            // top.
            EngineHost.RunSeconds(2f);
            Assert.Equal(discovered, scene.PieceSlots.Exists(s => s.Item != null && s.Item.Data is TotemTopData top && top.prerequisites.tribe == Tribe.Squirrel));
            AssertNoEngineErrors();
        }
    }
}
