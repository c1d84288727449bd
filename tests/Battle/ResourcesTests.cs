/*
 * Tests resource handling. Mox gems are tracked from played cards and can be rebuilt from the
 * board. Max energy is capped at six, and a prevented loss cancels a spend. Bone tokens appear
 * only once bones are learned, stack on pile markers, and the newest ones leave first. Each test
 * drives coroutines on the resources manager through Run and reads private lists with Get.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class ResourcesTests : EngineTest
    {
        [Fact]
        public void MoxCardsGiveTheirGemsWhilePlayedAndTheGemsAreRebuiltFromTheBoard()
        {
            BattleScene.SetDeck("MoxEmerald", "MoxTriple", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();

            scene.PlayFromHand(scene.HandCard("MoxEmerald"), scene.PlayerSlots[0]);
            Assert.True(scene.Resources.HasGem(GemType.Green));
            Assert.False(scene.Resources.HasGem(GemType.Blue));
            scene.PlayFromHand(scene.HandCard("MoxTriple"), scene.PlayerSlots[1]);
            // MoxTriple adds Blue on top of the emerald's Green.
            Assert.True(scene.Resources.HasGem(GemType.Blue));

            // Killing the MoxTriple removes its gems but keeps Green, which the MoxEmerald still
            // provides.
            scene.Run(scene.PlayerSlots[1].Card.Die(false));
            Assert.True(scene.Resources.HasGem(GemType.Green));
            Assert.False(scene.Resources.HasGem(GemType.Orange));

            // The private gem list is cleared, and ForceGemsUpdate must rebuild it from the board.
            // Only the emerald remains, so the list holds exactly Green.
            Get<List<GemType>>(scene.Resources, "gems").Clear();
            scene.Resources.ForceGemsUpdate();
            Assert.Equal(new[] { GemType.Green }, Get<List<GemType>>(scene.Resources, "gems").ToArray());
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(5, 3, 6)]
        [InlineData(2, 1, 3)]
        public void MaxEnergyStopsAtSixAndAPreventedLossCancelsOneWholeSpend(int startMax, int add, int expectedMax)
        {
            BattleScene scene = BattleScene.Build();
            scene.Run(scene.Resources.AddMaxEnergy(startMax));
            scene.Run(scene.Resources.AddMaxEnergy(add));
            scene.Run(scene.Resources.RefreshEnergy());
            Assert.Equal(expectedMax, scene.Resources.PlayerMaxEnergy);
            Assert.Equal(expectedMax, scene.Resources.PlayerEnergy);

            // Two preventions are requested, yet only the 2-point spend is cancelled. The 9-point
            // spend still drains energy, which stops at 0 instead of going negative.
            scene.Resources.PreventNextEnergyLoss();
            scene.Resources.PreventNextEnergyLoss();
            scene.Run(scene.Resources.SpendEnergy(2));
            Assert.Equal(expectedMax, scene.Resources.PlayerEnergy);
            scene.Run(scene.Resources.SpendEnergy(9));
            Assert.Equal(0, scene.Resources.PlayerEnergy);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true, 17, 10)]
        [InlineData(false, 17, 0)]
        public void BoneTokensFallOnlyOnceBonesAreLearnedPileUpAndTheNewestLeaveFirst(bool learned, int bones, int pileSize)
        {
            if (learned)
            {
                ProgressionData.SetMechanicLearned(MechanicsConcept.Bones);
            }
            BattleScene scene = BattleScene.Build();
            scene.Run(scene.Resources.AddBones(bones));
            List<BoneTokenInteractable> tokens = Get<List<BoneTokenInteractable>>(scene.Resources, "boneTokens");
            // Without Bones learned, no tokens are spawned and TryOrganizeBoneTokens returns
            // false, though PlayerBones still counts all 17.
            Assert.Equal(learned ? bones : 0, tokens.Count);
            Assert.Equal(learned, ((Part1ResourcesManager)scene.Resources).TryOrganizeBoneTokens());

            EngineHost.RunSeconds(0.5f);
            if (learned)
            {
                Transform[] markers = Get<Transform[]>(scene.Resources, "pileMarkers");
                // Tokens stack 0.1 apart on the pile markers, so with a first pile of 10 tokens,
                // token 13 sits 0.3 above marker 1.
                Assert.True(Vector3.Distance(markers[1].position + Vector3.up * 0.1f * 3, tokens[pileSize + 3].transform.position) < 0.001f);
                // The newest token is the last in the list; spending 2 bones must destroy it,
                // which Unity's == null detects, and leave 15 tokens.
                BoneTokenInteractable newest = tokens[tokens.Count - 1];
                scene.Run(scene.Resources.SpendBones(2));
                EngineHost.RunSeconds(0.3f);
                Assert.True(newest == null);
                Assert.Equal(bones - 2, tokens.Count);
            }
            // In the unlearned case no bones are spent, so all 17 remain.
            Assert.Equal(learned ? bones - 2 : bones, scene.Resources.PlayerBones);
            AssertNoEngineErrors();
        }
    }
}
