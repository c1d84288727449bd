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
        private SigilBoard scene;
        private readonly List<string> spoken = new List<string>();

        /// <summary>
        /// The battle table with cards whose faces are drawn live by the card render camera, whose
        /// live camera holds the talking card's text and face.
        /// </summary>
        private void Build(params string[] deck)
        {
            BattleScene.SetDeck(deck);
            scene = SigilBoard.Build(s =>
            {
                GameObject card = Object.Instantiate(s.CardPrefab);
                GameObject stats = new GameObject("CardStats");
                stats.transform.SetParent(card.transform.Find("Anim"));
                stats.AddComponent<MeshRenderer>();
                SceneWiring.Wire(stats.AddComponent<RenderLiveStatsLayer>());
                Set(s.Spawner, "playableCardPrefab", EngineHost.MakePrefab(card));

                GameObject liveCamera = new GameObject("LiveCardCamera");
                liveCamera.AddComponent<Camera>();
                new GameObject("EmissionRenderCamera").AddComponent<Camera>().transform.SetParent(liveCamera.transform);
                SceneWiring.Child<CardDisplayer3D>(liveCamera.transform, "CardDisplayer");
                GameObject text = new GameObject("Text");
                text.transform.SetParent(liveCamera.transform);
                text.AddComponent<TextMeshPro>();
                text.AddComponent<Animator>();
                SceneWiring.Wire(text.AddComponent<SequentialText>());
                SceneWiring.Child<CharacterFace>(liveCamera.transform, "Face");
                CardRenderCamera renderCamera = SceneWiring.Wire(new GameObject("CardRenderCamera").AddComponent<CardRenderCamera>());
                Set(renderCamera, "liveCardCameraPrefab", EngineHost.MakePrefab(liveCamera));
                foreach (string texture in new[] { "liveRenderTexture", "liveEmissionRenderTexture", "giantLiveRenderTexture", "snapshotRenderTexture", "snapshotEmissionRenderTexture" })
                {
                    Set(renderCamera, texture, new RenderTexture(128, 128, 0));
                }
                new GameObject("TalkingCardDialogueHandler").AddComponent<TalkingCardDialogueHandler>();
            });
            SigilBoard.Run(scene.Battle.Piles.Initialize());
        }

        private PlayableCard Draw(string name)
        {
            PlayableCard drawn = null;
            SigilBoard.Run(scene.Battle.Piles.DrawCardFromDeck(scene.Battle.Piles.Deck.GetCardByName(name), c =>
            {
                drawn = c;
            }));
            return drawn;
        }

        [Fact]
        public void DrawnTalkingStoatIntroducesItselfOnce()
        {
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
    }
}
