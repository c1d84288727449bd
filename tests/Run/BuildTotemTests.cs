using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    public class BuildTotemTests : RunTest
    {
        private readonly ITestOutputHelper output;

        public BuildTotemTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
        }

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
            TableScene.RunClickingThrough(() => scene.PieceSlots.TrueForAll(s => s.Enabled && s.Item != null) || EngineHost.Errors.Count > 0);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());
            // No tops yet: two tops and one bottom are offered.
            List<SelectableItemSlot> tops = scene.PieceSlots.FindAll(s => s.Item.Data is TotemTopData);
            Assert.Equal(2, tops.Count);
            Tribe picked = ((TotemTopData)tops[0].Item.Data).prerequisites.tribe;

            scene.Click(tops[0]);
            TableScene.RunClickingThrough(() => scene.CompleteTotemSlot.Item != null);
            scene.Click(scene.CompleteTotemSlot);
            scene.RunUntilBackOnMap();
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            TotemDefinition totem = Assert.Single(RunState.Run.totems);
            Assert.Equal(picked, totem.tribe);
            Assert.Equal(Ability.Sharp, totem.ability);
            Assert.Equal(new List<Tribe> { picked }, RunState.Run.totemTops);
            AssertNoEngineErrors();
        }
    }
}
