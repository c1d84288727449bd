/*
 * Checks that a Part 3 talking card drawn into hand speaks its line about the Scrybes and dims its
 * sigil icons while it talks. TalkingScene fills the Part 3 deck, empties rigged draws and builds
 * the cabin scene. Its build callback swaps the live card camera prefab for a copy that carries a
 * text object and a character face, then adds a dialogue handler. The test spawns the card to hand
 * and attaches the talking component in the spawn callback. It then polls frames, sampling the
 * shown text and an icon's alpha while a message plays, until the dialogue ends.
 */
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class TalkingDiskCardTests : EngineTest
    {
        /// <summary>
        /// The Part 3 table whose live card cameras also hold the talking card's text and face.
        /// </summary>
        private static BattleScene TalkingScene()
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton");
            // Rigged draws are emptied, so the battle draws only from the four Automaton cards
            // just written to the deck.
            Part3SaveData.Data.riggedDraws.Clear();
            return BattleScene.BuildScene("Part3_Cabin", s =>
            {
                GameObject liveCamera = Object.Instantiate(Get<GameObject>(s.RenderCamera, "liveCardCameraPrefab"));
                GameObject text = new GameObject("Text");
                text.transform.SetParent(liveCamera.transform);
                text.AddComponent<TextMeshPro>();
                text.AddComponent<Animator>();
                text.AddComponent<SequentialText>();
                CharacterFace face = new GameObject("Face").AddComponent<CharacterFace>();
                face.transform.SetParent(liveCamera.transform);
                // The face's references are set by reflection, as a serialized prefab would carry
                // them; the eyes and mouth below are its children.
                Set(face, "anim", face.gameObject.AddComponent<Animator>());
                Set(face, "face", face.gameObject.AddComponent<SpriteRenderer>());
                GameObject eyes = new GameObject("Eyes");
                eyes.transform.SetParent(face.transform);
                eyes.AddComponent<SpriteRenderer>();
                Set(face, "eyes", eyes.AddComponent<CharacterEyes>());
                GameObject mouth = new GameObject("Mouth");
                mouth.transform.SetParent(face.transform);
                mouth.AddComponent<SpriteRenderer>();
                Set(face, "mouth", mouth.AddComponent<CharacterMouth>());
                Set(face, "emotionSprites", new List<CharacterFace.EmotionSprites>());
                Set(face, "voiceSoundId", "cardvoice_bluemage");
                Set(s.RenderCamera, "liveCardCameraPrefab", EngineHost.MakePrefab(liveCamera));
                // The handler is made inside the build callback, so it already exists when the
                // battle starts.
                new GameObject("TalkingCardDialogueHandler").AddComponent<TalkingCardDialogueHandler>();
            });
        }

        [Fact]
        public void DrawnBlueMageTalksOfTheScrybesWhileItsSigilsFade()
        {
            // Set before the scene is built; the line expected at the end depends on this event
            // being completed.
            StoryEventsData.SetEventCompleted(StoryEvent.Part3MetScrybes);
            BattleScene scene = TalkingScene();
            scene.StartBattle();
            CardInfo info = CardLoader.GetCardByName("BlueMage");
            // The Sharp mod gives the card an ability icon, whose material alpha is read while the
            // card talks.
            info.Mods.Add(new CardModificationInfo(Ability.Sharp));
            PlayableCard mage = null;
            scene.Board.StartCoroutine(Singleton<CardSpawner>.Instance.SpawnCardToHand(info, null, Vector3.up, 0f, c =>
            {
                mage = c;
                c.gameObject.AddComponent<BlueMageTalkingCard>();
            }));

            TalkingCard talking = mage.GetComponent<BlueMageTalkingCard>();
            string shown = null;
            float fadedAlpha = 1f;
            scene.RunUntil(() =>
            {
                // Text can still be null before the card sets up its camera; each frame with a
                // playing message overwrites both samples, so the last such frame wins.
                if (talking.Text != null && talking.Text.PlayingMessage)
                {
                    // Rich-text tags are stripped, e.g. "<b>So</b> you met" becomes "So you met".
                    shown = System.Text.RegularExpressions.Regex.Replace(talking.Text.GetComponent<TextMeshPro>().text, "<[^>]*>", "");
                    CardAbilityIcons icons = talking.CardCameraParent.GetComponentInChildren<CardAbilityIcons>();
                    fadedAlpha = icons.GetComponentInChildren<AbilityIconInteractable>().GetComponent<Renderer>().material.color.a;
                }
                // Stops only after at least one message was sampled and the dialogue has finished,
                // or after 1200 frames.
                return shown != null && !talking.PlayingDialogue;
            }, 1200);

            Assert.Equal("SO YOU MET THE OTHERS.", shown.ToUpperInvariant());
            // Both values are rounded to two decimals before comparing, so 0.348 passes and 0.36
            // fails.
            Assert.Equal(0.35f, fadedAlpha, 2);
            AssertNoEngineErrors();
        }
    }
}
