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

        [Fact]
        public void Scratch()
        {
            PixelBattle battle = PixelBattle.Start("Stoat", new EncounterData());
            var sw = System.Diagnostics.Stopwatch.StartNew();
            EngineHost.RunFrames(600);
            output.WriteLine($"600 frames {sw.ElapsedMilliseconds} ms, objs {Object.FindObjectsOfType<GameObject>().Length}");
            sw.Restart();
            for (int i = 0; i < 100000; i++) { var x = Singleton<ConduitCircuitManager>.Instance; }
            output.WriteLine($"100k absent lookups {sw.ElapsedMilliseconds} ms");
        }
    }
}
