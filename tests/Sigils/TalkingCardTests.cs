/*
 * Tests talking cards drawn from the deck: which dialogue events play, which story events
 * complete, and which TalkingCard behaviour the drawn card gets. Each test sets story progress
 * first. Build then sets the deck, builds the table with TalkingCardTable.Add and initializes the
 * piles from that deck. Draw pulls a named card through the piles' draw coroutine and returns the
 * card passed to its callback.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using TMPro;
using Tests.Battle;
using Tests.Pixel;
using UnityEngine;
using Xunit;

namespace Tests.Sigils
{
    public class TalkingCardTests : EngineTest
    {
        /// <summary>
        /// Null until Build runs; each test calls Build before Draw.
        /// </summary>
        private SigilBoard scene;
        private readonly List<string> spoken = new List<string>();

        private void Build(params string[] deck)
        {
            // The deck is set before the table is built and the piles are initialized from it.
            BattleScene.SetDeck(deck);
            scene = SigilBoard.Build(TalkingCardTable.Add);
            SigilBoard.Run(scene.Battle.Piles.Initialize());
        }

        private PlayableCard Draw(string name)
        {
            PlayableCard drawn = null;
            // Draw returns null if the callback never receives a card.
            SigilBoard.Run(scene.Battle.Piles.DrawCardFromDeck(scene.Battle.Piles.Deck.GetCardByName(name), c =>
            {
                drawn = c;
            }));
            return drawn;
        }

        [Fact]
        public void DrawnTalkingStoatIntroducesItselfOnce()
        {
            // With both tutorials completed, the drawn stoat is expected to get the plain
            // StoatTalkingCard behaviour rather than a tutorial one.
            StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
            StoryEventsData.SetEventCompleted(StoryEvent.BonesTutorialCompleted);
            Build("Stoat_Talking", "Wolf");

            PlayableCard stoat = Draw("Stoat_Talking");

            Assert.IsType<StoatTalkingCard>(stoat.GetComponent<TalkingCard>());
            Assert.True(DialogueEventsData.EventIsPlayed("StoatIntro"));
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.StoatIntroduction));
            Assert.Contains(stoat.Info, scene.Battle.Turns.TalkingCardsDrawnThisGame);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TalkingCardsSpeakOnDrawOncePerGame()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
            StoryEventsData.SetEventCompleted(StoryEvent.BonesTutorialCompleted);
            Build("Stoat_Talking");
            PlayableCard stoat = Draw("Stoat_Talking");

            // A second copy is spawned straight to hand. StoatIntroduction2 must stay incomplete,
            // showing the card does not speak again this game.
            SigilBoard.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(stoat.Info, 0f));

            Assert.False(StoryEventsData.EventCompleted(StoryEvent.StoatIntroduction2));
            AssertNoEngineErrors();
        }

        [Fact]
        public void ABossLineComesBeforeTheStoryLine()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
            StoryEventsData.SetEventCompleted(StoryEvent.BonesTutorialCompleted);
            Build("Stoat_Talking");
            // The SpecialSequencer backing field is set to a ProspectorBattleSequencer, so the
            // boss line StoatDrawnProspector plays and StoatIntroduction stays incomplete.
            Set(scene.Battle.Turns, "<SpecialSequencer>k__BackingField", scene.Battle.Turns.gameObject.AddComponent<ProspectorBattleSequencer>());

            Draw("Stoat_Talking");

            Assert.True(DialogueEventsData.EventIsPlayed("StoatDrawnProspector"));
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.StoatIntroduction));
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData("Stinkbug_Talking", StoryEvent.StinkbugCardDiscovered, "StoatStinkbugReunite")]
        [InlineData("Wolf_Talking", StoryEvent.BasicTutorialCompleted, "StoatWolfReunite")]
        public void AReunionLineDrawsTheStoatFromTheDeckToSpeakToo(string card, StoryEvent discovered, string reunion)
        {
            StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
            StoryEventsData.SetEventCompleted(StoryEvent.BonesTutorialCompleted);
            // For the Wolf_Talking case the discovery event is BasicTutorialCompleted, which is
            // already set two lines above.
            StoryEventsData.SetEventCompleted(discovered);
            // Deck order is the reunion card, a Wolf, then the stoat.
            Build(card, "Wolf", "Stoat_Talking");

            Draw(card);
            // The extra second lets the reunion finish. The hand must then hold only the reunion
            // card and the stoat, with the Wolf skipped, and no speakers may remain.
            EngineHost.RunSeconds(1f);

            Assert.Equal(new[] { card, "Stoat_Talking" }, scene.Hand.CardsInHand.Select(c => c.Info.name).ToArray());
            Assert.True(DialogueEventsData.EventIsPlayed(reunion));
            Assert.False(DialogueEventsData.EventIsPlayed("StoatIntro"));
            Assert.Empty(Singleton<TalkingCardDialogueHandler>.Instance.CurrentSpeakers);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false, typeof(StoatTalkingCardTutorial))]
        [InlineData(true, typeof(StoatTalkingCardTutorial2))]
        public void InTheTutorialsTheStoatKeepsItsEyesShut(bool basicDone, System.Type behaviour)
        {
            // BonesTutorialCompleted is never set here. The false case expects
            // StoatTalkingCardTutorial and the true case expects StoatTalkingCardTutorial2.
            if (basicDone)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
            }
            Build("Stoat_Talking");

            PlayableCard stoat = Draw("Stoat_Talking");

            Assert.IsType(behaviour, stoat.GetComponent<TalkingCard>());
            // FindObjectOfType returns the first CharacterEyes in the scene; in both cases it must
            // be disabled.
            Assert.False(Object.FindObjectOfType<CharacterEyes>().enabled);
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.StoatIntroduction));
            AssertNoEngineErrors();
        }
    }
}
