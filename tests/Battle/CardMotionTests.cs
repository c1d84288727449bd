/*
 * Tests character face sprites, blinking and voice pitch, and the 3D card animation controller.
 * MakeFace builds a CharacterFace by hand with eyes and mouth children and with sprites named
 * after each emotion, so a test can tell which sprite is shown by its name. The blink test steps
 * one frame at a time and records when the eyes close, then checks the blink length and the gaps
 * between blinks. The voice test reads the pitch of an AudioSource after each syllable. The last
 * test spawns a card in a scene and checks the eased renderer height, the shake trigger and the
 * face-down flip.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class CardMotionTests : EngineTest
    {
        /// <summary>
        /// These sprites only carry a name, which is all the assertions compare.
        /// </summary>
        private static Sprite Named(string name)
        {
            return new Sprite { name = name };
        }

        private static CharacterFace MakeFace(float blinkRate)
        {
            return Make<CharacterFace>("Face", face =>
            {
                GameObject eyesObj = new GameObject("Eyes");
                eyesObj.transform.SetParent(face.transform);
                eyesObj.AddComponent<SpriteRenderer>();
                CharacterEyes eyes = eyesObj.AddComponent<CharacterEyes>();
                // The blink rate is a parameter so each test can choose how often the eyes blink.
                Set(eyes, "blinkRate", blinkRate);
                GameObject mouthObj = new GameObject("Mouth");
                mouthObj.transform.SetParent(face.transform);
                mouthObj.AddComponent<SpriteRenderer>();
                Set(face, "anim", face.gameObject.AddComponent<Animator>());
                Set(face, "eyes", eyes);
                Set(face, "mouth", mouthObj.AddComponent<CharacterMouth>());
                Set(face, "face", face.gameObject.AddComponent<SpriteRenderer>());
                Set(face, "voiceSoundId", "cardvoice_stoat");
                List<CharacterFace.EmotionSprites> sprites = new List<CharacterFace.EmotionSprites>();
                // Only Neutral and Anger get sprites, so any other emotion has to use the
                // fallback.
                foreach (Emotion emotion in new[] { Emotion.Neutral, Emotion.Anger })
                {
                    string n = emotion.ToString();
                    sprites.Add(new CharacterFace.EmotionSprites { emotion = emotion, face = Named(n + "Face"), eyesOpen = Named(n + "Open"), eyesClosed = Named(n + "Closed"), mouthOpen = Named(n + "MouthOpen"), mouthClosed = Named(n + "MouthClosed") });
                }
                Set(face, "emotionSprites", sprites);
            });
        }

        [Fact]
        public void FaceShowsTheSpritesOfItsEmotionAndFallsBackToTheFirst()
        {
            CharacterFace face = MakeFace(3f);
            EngineHost.RunFrame();
            Assert.Equal("NeutralFace", face.GetComponent<SpriteRenderer>().sprite.name);

            face.SetEmotion(Emotion.Anger);
            Assert.Equal("AngerFace", face.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("AngerOpen", face.Eyes.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("AngerMouthClosed", face.Mouth.GetComponent<SpriteRenderer>().sprite.name);
            // Laughter has no entry, so the face falls back to the first entry in the list, which
            // is Neutral.
            face.SetEmotion(Emotion.Laughter);
            Assert.Equal("NeutralFace", face.GetComponent<SpriteRenderer>().sprite.name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void EyesBlinkAQuarterSecondEveryBlinkRateSometimesTwiceButNeverThrice()
        {
            CharacterFace face = MakeFace(1f);
            SpriteRenderer eyes = face.Eyes.GetComponent<SpriteRenderer>();
            List<float> closings = new List<float>();
            bool wasClosed = false;
            float closedAt = 0f;
            // The loop runs 3600 frames, sampling the eye sprite after each one.
            for (int i = 0; i < 60 * 60; i++)
            {
                EngineHost.RunFrame();
                // The eyes count as closed only while the closed Neutral sprite is shown.
                bool closed = eyes.sprite != null && eyes.sprite.name == "NeutralClosed";
                if (closed && !wasClosed)
                {
                    closings.Add(Time.time);
                    closedAt = Time.time;
                }
                if (!closed && wasClosed)
                {
                    // Each blink must last between 0.25 and 0.3 seconds, from closing until
                    // reopening.
                    Assert.InRange(Time.time - closedAt, 0.25f, 0.3f);
                }
                wasClosed = closed;
            }

            int doubles = 0;
            for (int i = 1; i < closings.Count; i++)
            {
                float gap = closings[i] - closings[i - 1];
                // Gaps under 0.6 seconds count as a double blink and must be near 0.53. Any other
                // gap must be near 1.28 seconds.
                bool quick = gap < 0.6f;
                Assert.True(quick ? System.Math.Abs(gap - 0.53f) < 0.05f : System.Math.Abs(gap - 1.28f) < 0.05f, "gap " + gap);
                if (quick)
                {
                    doubles++;
                    // A quick gap that follows another quick gap would be a third blink in a row.
                    Assert.False(i > 1 && closings[i - 1] - closings[i - 2] < 0.6f, "third blink in a row");
                }
            }
            // At least one double blink must occur, but no more than half the number of closings.
            Assert.InRange(doubles, 1, closings.Count / 2);
            AssertNoEngineErrors();
        }

        [Fact]
        public void VoicePitchRisesAsTheTextNearsAQuestionMark()
        {
            CharacterFace face = MakeFace(3f);
            EngineHost.RunFrame();
            string message = "Who?";
            List<float> pitches = new List<float>();
            for (int i = 0; i < message.Length; i++)
            {
                face.SpeakSyllable(face.transform, message, i);
                AudioSource[] sources = Object.FindObjectsOfType<AudioSource>();
                // The last AudioSource in the array is taken as the one this syllable played.
                pitches.Add(sources[sources.Length - 1].pitch);
                EngineHost.RunSeconds(0.1f);
            }

            // Pitch starts within 0.95 to 1.04, and the whole range shifts up by 0.035 per step
            // toward the question mark. It is shifted by 0.035 at index 2 and by 0.07 at index 3,
            // the question mark itself.
            Assert.InRange(pitches[0], 0.95f, 1.04f);
            Assert.InRange(pitches[2], 0.95f + 0.035f, 1.04f + 0.035f);
            Assert.InRange(pitches[3], 0.95f + 0.07f, 1.04f + 0.07f);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CardRendererEasesToItsTargetHeightShakesAndFlips()
        {
            BattleScene scene = BattleScene.Build();
            PlayableCard card = CardSpawner.SpawnPlayableCard(CardLoader.GetCardByName("Stoat"));
            EngineHost.RunFrame();
            CardAnimationController3D anim = (CardAnimationController3D)card.Anim;
            Transform renderer = Get<Renderer>(anim, "cardRenderer").transform;

            anim.SetRendererYPos(1f);
            EngineHost.RunFrame();
            // Starting from 0 toward a target of 1, one frame moves the renderer 8/60 of the way,
            // about 0.133. After two more seconds it sits at 1 to two decimal places.
            Assert.Equal(8f / 60f, renderer.localPosition.y, 3);
            EngineHost.RunSeconds(2f);
            Assert.Equal(1f, renderer.localPosition.y, 2);

            Animator animator = anim.GetComponent<Animator>();
            anim.StrongNegationEffect();
            Assert.True(animator.IsTriggerSet("shake"));
            card.SetFaceDown(true, true);
            // The flip state is reached and FaceDown reads true straight after the call, with no
            // frame run in between.
            Assert.Equal("card_flip_facedown", animator.CurrentStateName);
            Assert.True(card.FaceDown);
            AssertNoEngineErrors();
        }
    }
}
