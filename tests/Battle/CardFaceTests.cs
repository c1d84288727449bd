/*
 * Checks how card faces are drawn. A shared CardDisplayer3D in the scene draws each card's render
 * info, and the resulting texture ends up on that card's stats layer material. The tests spawn
 * cards through CardSpawner and run frames so the queued rendering completes. They then read the
 * displayer's private text and renderer fields. One test covers live stats layers, which get their
 * own render camera with a displayer child, and checks that the camera is removed once the layer
 * is disabled.
 */
using DiskCardGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class CardFaceTests : EngineTest
    {
        /// <summary>
        /// The modify callback changes the CardInfo before the card is spawned, so added mods
        /// already affect the first render.
        /// </summary>
        private static PlayableCard Spawn(string name, System.Action<CardInfo> modify = null)
        {
            CardInfo info = CardLoader.GetCardByName(name);
            modify?.Invoke(info);
            return CardSpawner.SpawnPlayableCard(info);
        }

        [Fact]
        public void CardFaceIsDrawnWithNameStatsAndTribeThenCopiedOntoTheCard()
        {
            BattleScene scene = BattleScene.Build();
            PlayableCard wolf = Spawn("Wolf");
            // A temporary mod adds 2 attack and 1 damage is taken. The face is then expected to
            // show 5 attack and 1 health.
            wolf.AddTemporaryMod(new CardModificationInfo(2, 0));
            wolf.Status.damageTaken = 1;
            // OnStatsChanged asks for a fresh render with the new values, and the ten frames give
            // it time to finish.
            wolf.OnStatsChanged();
            EngineHost.RunFrames(10);

            Assert.Equal("WOLF", Get<TextMeshPro>(scene.Displayer, "nameText").text);
            Assert.Equal("5", Get<TextMeshPro>(scene.Displayer, "attackText").text);
            Assert.Equal("1", Get<TextMeshPro>(scene.Displayer, "healthText").text);
            Assert.Equal("tribeicon_canine", Get<System.Collections.Generic.List<SpriteRenderer>>(scene.Displayer, "tribeIconRenderers")[0].sprite.name);
            Assert.NotNull(wolf.StatsLayer.Material.GetTexture("_MainTex"));
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void MergedCardsShowAnEmissivePortrait(bool merged, bool emissive)
        {
            BattleScene scene = BattleScene.Build();
            Spawn("Stoat", i =>
            {
                if (merged)
                {
                    // Marking the mod fromCardMerge is what makes the card count as merged for the
                    // emissive portrait.
                    i.Mods.Add(new CardModificationInfo(Ability.Sharp) { fromCardMerge = true });
                }
            });
            EngineHost.RunFrames(10);

            Assert.Equal(emissive, Get<SpriteRenderer>(scene.Displayer, "emissivePortraitRenderer").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SpecialStatIconReplacesTheAttackNumber()
        {
            BattleScene scene = BattleScene.Build();
            Spawn("Ant");
            EngineHost.RunFrames(10);

            // For Ant, the attack number text is hidden and an attack icon is shown instead. The
            // health text stays visible.
            Assert.False(Get<TextMeshPro>(scene.Displayer, "attackText").gameObject.activeSelf);
            Assert.True(Get<TextMeshPro>(scene.Displayer, "healthText").gameObject.activeSelf);
            Assert.True(Get<Renderer>(scene.Displayer.GetComponentInChildren<CardStatIcons>(), "attackIconRenderer").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void QueuedFacesTakeTurnsOnTheSharedDisplayerAndEachCardKeepsItsOwnCopy()
        {
            BattleScene scene = BattleScene.Build();
            PlayableCard first = Spawn("Stoat");
            PlayableCard second = Spawn("Grizzly");

            EngineHost.RunFrames(5);
            // The Grizzly was spawned second, so its name is the one left on the shared displayer.
            // The first card still holds its own, separate texture.
            Assert.Equal("GRIZZLY", Get<TextMeshPro>(scene.Displayer, "nameText").text);
            Assert.NotNull(first.StatsLayer.Material.GetTexture("_MainTex"));
            Assert.NotSame(first.StatsLayer.Material.GetTexture("_MainTex"), second.StatsLayer.Material.GetTexture("_MainTex"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void LiveLayersGetTheirOwnCameraTwentyUnitsApart()
        {
            BattleScene scene = BattleScene.Build();
            GameObject a = new GameObject("LiveA");
            a.AddComponent<MeshRenderer>();
            RenderLiveStatsLayer layerA = a.AddComponent<RenderLiveStatsLayer>();
            GameObject b = new GameObject("LiveB");
            b.AddComponent<MeshRenderer>();
            RenderLiveStatsLayer layerB = b.AddComponent<RenderLiveStatsLayer>();
            // Giant is set before rendering so this layer's camera gets the giant name.
            layerB.Giant = true;
            CardRenderInfo info = new CardRenderInfo { baseInfo = CardLoader.GetCardByName("Bee"), attack = 1, health = 1 };

            layerA.RenderCard(info);
            layerB.RenderCard(info);

            Camera camA = scene.RenderCamera.GetLiveRenderCamera(layerA);
            Camera camB = scene.RenderCamera.GetLiveRenderCamera(layerB);
            // The two live cameras sit 20 units apart on x, compared to three decimal places.
            Assert.Equal(20f, camB.transform.localPosition.x - camA.transform.localPosition.x, 3);
            Assert.StartsWith("GiantLiveCardCamera", camB.name);
            Assert.Equal("BEE", Get<TextMeshPro>(camA.GetComponentInChildren<CardDisplayer3D>(), "nameText").text);
            // The layer's material uses the camera's target texture directly as its main texture.
            Assert.Same(camA.targetTexture, layerA.Material.GetTexture("_MainTex"));

            layerA.enabled = false;
            EngineHost.RunFrame();
            // Unity's overloaded == treats a destroyed object as null, so this checks that the
            // camera was destroyed one frame after its layer was disabled.
            Assert.True(camA == null);
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void TerrainCardsDrawOnTheTerrainBackground()
        {
            BattleScene scene = BattleScene.Build();
            PlayableCard boulder = Spawn("Boulder");
            EngineHost.RunFrames(5);

            // The terrain background is set both as the card's base texture override and on the
            // displayer's material.
            Assert.Equal("card_terrain_empty", boulder.RenderInfo.baseTextureOverride.name);
            Assert.Equal("card_terrain_empty", scene.Displayer.GetComponent<Renderer>().material.mainTexture.name);
            AssertNoEngineErrors();
        }
    }
}
