using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;

namespace Tests.Pixel
{
    /// <summary>
    /// The pixel card's face and its sigils in a battle.
    /// </summary>
    public class PixelCardTests : EngineTest
    {
        /// <summary>
        /// Cards fill player slots from 0 on; more cards than slots makes CopyTo throw.
        /// </summary>
        private static EncounterData PlayerCards(params CardInfo[] cards)
        {
            EncounterData encounter = new EncounterData();
            EncounterData.StartCondition start = new EncounterData.StartCondition();
            cards.CopyTo(start.cardsInPlayerSlots, 0);
            encounter.startConditions.Add(start);
            return encounter;
        }

        [Theory]
        [InlineData(false, false, "defaultCardBackground")]
        [InlineData(true, false, "rareCardBackground")]
        [InlineData(false, true, "terrainCardBackground")]
        [InlineData(true, true, "rareTerrainCardBackground")]
        public void BackgroundFollowsRareAndTerrain(bool rare, bool terrain, string background)
        {
            PixelBattleScene.Load();
            // One frame after loading, before spawning through the scene's spawner.
            EngineHost.RunFrame();
            CardInfo info = CardLoader.GetCardByName(terrain ? "Boulder" : "Stoat");
            if (rare)
            {
                // Rare is added to the loaded card's categories.
                info.metaCategories.Add(CardMetaCategory.Rare);
            }

            PlayableCard card = CardSpawner.SpawnPlayableCard(info);

            PixelCardDisplayer face = card.GetComponentInChildren<PixelCardDisplayer>();
            Assert.Equal(background, face.GetComponent<SpriteRenderer>().sprite.name);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(-3, "0")]
        [InlineData(2, "3")]
        public void AttackTextIsFlooredAtZero(int attackChange, string shown)
        {
            PixelBattleScene.Load();
            EngineHost.RunFrame();
            PlayableCard card = CardSpawner.SpawnPlayableCard(CardLoader.GetCardByName("Stoat"));

            card.AddTemporaryMod(new CardModificationInfo(attackChange, 0));
            // One frame for the face to show the new attack.
            EngineHost.RunFrame();

            PixelCardDisplayer face = card.GetComponentInChildren<PixelCardDisplayer>();
            Assert.Equal(shown, EngineTestAccess.Get<PixelText>(face, "attackText").Text);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AbilityTextShowsOncePerTurnForTwoCards()
        {
            PixelBattle battle = PixelBattle.Start("Angler_Fish_Good", PlayerCards(CardLoader.GetCardByName("Gravedigger"), CardLoader.GetCardByName("Gravedigger")));

            battle.Click(battle.Scene.Bell);
            // Each gravedigger digs 1 bone, so 2 bones means both fired, yet the text shows only
            // once.
            battle.RunUntil(() => battle.Scene.Resources.PlayerBones == 2);

            Assert.Equal(new List<string> { "Gravedigger digs up 1 bone." }, battle.Messages);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ActivatedAbilityFiresInTheMainPhaseButNotWhileTheHammerIsOut()
        {
            CardInfo info = CardLoader.GetCardByName("Stoat");
            info.Mods.Add(new CardModificationInfo(Ability.ActivatedStatsUp));
            PixelBattle battle = PixelBattle.Start("Angler_Fish_Good", PlayerCards(info));
            PlayableCard card = battle.Scene.PlayerSlots[0].Card;
            // Four bones so the ability can be paid for.
            CustomCoroutine.Instance.StartCoroutine(battle.Scene.Resources.AddBones(4));
            battle.RunUntil(() => battle.Scene.Resources.PlayerBones == 4);
            GenericUIButton button = EngineTestAccess.Get<GenericUIButton>(card.GetComponentInChildren<PixelActivatedAbilityButton>(), "button");

            battle.Click(button);
            // One use costs 2 of the 4 bones and raises attack from 1 to 2.
            battle.RunUntil(() => card.Attack == 2);
            Assert.Equal(2, battle.Scene.Resources.PlayerBones);

            // With the hammer out, pressing the ability changes neither attack nor bones over 30
            // frames.
            battle.Click(EngineTestAccess.Get<GenericUIButton>(battle.Scene.Hammer, "button"));
            battle.Click(button);
            EngineHost.RunFrames(30);
            Assert.Equal(2, card.Attack);
            Assert.Equal(2, battle.Scene.Resources.PlayerBones);
            AssertNoEngineErrors();
        }
    }
}
