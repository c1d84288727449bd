/*
 * Tests draw and death sigils on a board whose main deck is six Wolves. The constructor builds the
 * board and initializes the piles, so main-deck draws yield Wolves and the side pile yields
 * Squirrels. Each test places or spawns a card with the sigil, triggers it by play, damage or
 * death, and checks the hand, the piles, the save data or the evolved card.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using Tests.Pixel;
using UnityEngine;
using Xunit;

namespace Tests.Sigils
{
    public class DrawSigilTests : EngineTest
    {
        private readonly SigilBoard scene;

        public DrawSigilTests()
        {
            BattleScene.SetDeck("Wolf", "Wolf", "Wolf", "Wolf", "Wolf", "Wolf");
            scene = SigilBoard.Build();
            // The piles are initialized here, before any test draws from them.
            SigilBoard.Run(scene.Battle.Piles.Initialize());
        }

        [Fact]
        public void DrawNewHandDiscardsTheHandAndDrawsFour()
        {
            SigilBoard.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(CardLoader.GetCardByName("Stoat"), 0f));
            SigilBoard.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(SigilBoard.CardWith("Squirrel", Ability.DrawNewHand), 0f));
            // Index 1 is the second spawned card, the DrawNewHand Squirrel; the Stoat sits at
            // index 0.
            PlayableCard mole = scene.Hand.CardsInHand[1];

            scene.Battle.PlayFromHand(mole, scene.PlayerSlots[0]);
            // Waits for four cards in hand, then 1.5 seconds more so the draw sequence can settle
            // before the hand is read.
            EngineHost.RunUntil(() => scene.Hand.CardsInHand.Count == 4, 600);
            EngineHost.RunSeconds(1.5f);

            Assert.Equal(new[] { "Wolf", "Wolf", "Wolf", "Wolf" }, scene.Hand.CardsInHand.Select(c => c.Info.name).ToArray());
            Assert.Equal(mole, scene.PlayerSlots[0].Card);
            // The discarded Stoat must no longer exist anywhere in the scene, while the played
            // card stays in slot 0.
            Assert.Empty(Object.FindObjectsOfType<PlayableCard>().Where(c => c.Info.name == "Stoat"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void DrawVesselOnHitDrawsFromTheSidePileWhileItHasCards()
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Tree", Ability.DrawVesselOnHit), scene.PlayerSlots[0]);
            PlayableCard wolf = scene.Place("Wolf", scene.OpponentSlots[0]);

            SigilBoard.Run(card.TakeDamage(1, wolf));

            Assert.Equal("Squirrel", scene.Hand.CardsInHand.Single().Info.name);
            // One Squirrel comes from the side pile, which then holds 9 cards.
            Assert.Equal(9, scene.Battle.Piles.SideDeck.CardsInDeck);
            AssertNoEngineErrors();
        }

        [Fact]
        public void DrawVesselOnHitDoesNothingOnceTheSideDeckIsEmpty()
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Tree", Ability.DrawVesselOnHit), scene.PlayerSlots[0]);
            PlayableCard wolf = scene.Place("Wolf", scene.OpponentSlots[0]);
            // Empties the side pile first so that the sigil has nothing to draw.
            while (scene.Battle.Piles.SideDeck.CardsInDeck > 0)
            {
                scene.Battle.Piles.SideDeck.Draw();
            }

            SigilBoard.Run(card.TakeDamage(1, wolf));

            Assert.Empty(scene.Hand.CardsInHand);
            // The hit still lands, leaving 3 − 1 = 2 health, but no card is drawn.
            Assert.Equal(2, card.Health);
            AssertNoEngineErrors();
        }

        [Fact]
        public void DrawRandomOnDeathGivesAnglerCardsFishAndOthersAPart3RandomCard()
        {
            EngineHost.Build(() => SceneWiring.Wire(new GameObject("VideoCameraRig").AddComponent<VideoCameraRig>()));
            List<string> fish = new List<string>();
            for (int seed = 0; seed < 12; seed++)
            {
                // Uses seeds 0, 7, ..., 77. Each angler dies in slot 0, and the 2.5 seconds let
                // its draw finish before the next angler takes the slot.
                SaveManager.SaveFile.randomSeed = seed * 7;
                PlayableCard angler = scene.Place(SigilBoard.CardWith("Angler_Fish_Bad", Ability.DrawRandomCardOnDeath), scene.PlayerSlots[0]);
                SigilBoard.Run(angler.Die(false));
                EngineHost.RunSeconds(2.5f);
            }
            // The hand is collected before the Stoat dies, so only the twelve angler draws are
            // checked as fish.
            fish.AddRange(scene.Hand.CardsInHand.Select(c => c.Info.name));
            PlayableCard bot = scene.Place(SigilBoard.CardWith("Stoat", Ability.DrawRandomCardOnDeath), scene.PlayerSlots[1]);
            // A card that isn't an angler draws a Part3Random card instead, which ends up last in
            // the hand.
            SigilBoard.Run(bot.Die(false));

            Assert.Equal(12, fish.Count);
            Assert.Contains("Angler_Fish_More", fish);
            Assert.Contains("Angler_Fish_Bad", fish);
            Assert.Contains("Angler_Fish_Good", fish);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.LukeVOPart3Yes));
            Assert.All(fish, f => Assert.StartsWith("Angler_Fish_", f));
            Assert.Contains(CardMetaCategory.Part3Random, scene.Hand.CardsInHand.Last().Info.metaCategories);
            AssertNoEngineErrors();
        }

        [Fact]
        public void DeleteFileRunsTheArchivistsSequenceOnlyAgainstTheArchivist()
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", Ability.DeleteFile), scene.PlayerSlots[0]);
            // Replacing the turn manager's opponent makes this an Archivist fight, so after the
            // death a file exists at the saved deletedFilePath.
            Set(scene.Battle.Turns, "opponent", new GameObject("Archivist").AddComponent<ArchivistBossOpponent>());

            SigilBoard.Run(card.Die(false));

            Assert.True(File.Exists(Part3SaveData.Data.deletedFilePath));
            AssertNoEngineErrors();
        }

        [Fact]
        public void DeleteFileDoesNothingAgainstOtherOpponents()
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", Ability.DeleteFile), scene.PlayerSlots[0]);
            // With a Part 1 opponent, no deleted-file path is recorded.
            Set(scene.Battle.Turns, "opponent", new GameObject("Opponent").AddComponent<Part1Opponent>());

            SigilBoard.Run(card.Die(false));

            Assert.True(string.IsNullOrEmpty(Part3SaveData.Data.deletedFilePath));
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData("Wolf", null, "Elder Wolf")]
        [InlineData("Wolf", "Alpha", "Alpha")]
        public void DefaultEvolutionIsAStrongerCopyWithoutEvolve(string card, string evolutionName, string expectedName)
        {
            CardInfo info = CardLoader.GetCardByName(card);
            // The Wolf's ability list becomes Evolve alone before the evolution is built.
            Set(info, "abilities", new List<Ability> { Ability.Evolve });
            info.defaultEvolutionName = evolutionName;

            // With no defaultEvolutionName the result is Elder Wolf, and a set name is used as
            // given. Either way the copy gains 1 attack and 2 health and drops Evolve, while the
            // source card keeps it.
            CardInfo evolved = EvolveParams.GetDefaultEvolution(info);

            Assert.Equal(expectedName, evolved.DisplayedNameEnglish);
            Assert.Equal(info.Attack + 1, evolved.Attack);
            Assert.Equal(info.Health + 2, evolved.Health);
            Assert.False(evolved.HasAbility(Ability.Evolve));
            Assert.True(info.HasAbility(Ability.Evolve));
        }
    }
}
