using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    public class ScratchTests : EngineTest
    {
        private readonly ITestOutputHelper output;
        public ScratchTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            for (int i = 0; i < 3; i++) SaveManager.SaveFile.CollectGBCCard(CardLoader.GetCardByName("Stoat"));
            MycologistsDialogueNPC mycologists = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                mycologists = PixelWorldScene.MakeVolume<MycologistsDialogueNPC>("Mycologists", x =>
                {
                    Set(x, "requiredCards", new List<CardInfo> { CardLoader.GetCardByName("Stoat") });
                    Set(x, "fusedCards", new List<CardInfo> { CardLoader.GetCardByName("Amalgam") });
                });
            });
            EngineHost.RunFrame();
            scene.Use(mycologists);
            var st = Get<PixelSequentialText>(scene.TextBox, "text");
            for (int i = 0; i < 60; i++) { EngineHost.RunFrame(); output.WriteLine($"{i} shown {scene.TextShown} playing {st.PlayingMessage} text {Get<PixelText>(st, "pixelText").Text.Length} prompt {Get<GameObject>(scene.TextBox, "promptParent").activeSelf} act {Get<PixelText>(st, "pixelText").isActiveAndEnabled}"); }
        }
    }
}
