using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Pixel
{
    public class ScratchTests : EngineTest
    {
        private readonly ITestOutputHelper output;
        public ScratchTests(ITestOutputHelper output) { this.output = output; }

        private static List<CardInfo> Cards(params (string, int)[] spec)
        {
            var l = new List<CardInfo>();
            foreach (var (n, c) in spec) for (int i = 0; i < c; i++) l.Add(CardLoader.GetCardByName(n));
            return l;
        }

        [Fact]
        public void Scratch()
        {
            var d = AutoDeckBuilder.CompleteDeck(new List<CardInfo>(), Cards(("Wolf", 10), ("Squirrel", 15)));
            output.WriteLine(string.Join(",", d.ConvertAll(x => x.name)));
            output.WriteLine($"wolf pl {CardLoader.GetCardByName("Wolf").PowerLevel} tier {CardLoader.GetCardByName("Wolf").CostTier} sq {CardLoader.GetCardByName("Squirrel").PowerLevel}");
            d = AutoDeckBuilder.CompleteDeck(new List<CardInfo>(), Cards(("JuniorSage", 6), ("MoxEmerald", 3), ("OrangeMage", 6), ("MoxRuby", 3), ("BlueMage", 6), ("MoxSapphire", 3), ("Stoat", 5)));
            output.WriteLine(string.Join(",", d.ConvertAll(x => x.name)));
        }
    }
}
