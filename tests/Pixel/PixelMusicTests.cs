using System.Collections.Generic;
using GBC;
using SonicBloom.Koreo;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// Battle art that follows the boss music's text events.
    /// </summary>
    public class PixelMusicTests : EngineTest
    {
        /// <summary>
        /// The glows rest at white, so red marks a flash.
        /// </summary>
        private static readonly Color Red = new Color(1f, 0f, 0f, 1f);

        /// <summary>
        /// Setup runs before Wire, and Wire fills only what is still empty, so the test's own
        /// references survive. Two frames let the track start before events are fired.
        /// </summary>
        private static T StartWithMusic<T>(string bgm, System.Action<T> setup = null) where T : GBCMusicEvents
        {
            PixelBattleScene.Load();
            T events = Make<T>(typeof(T).Name, x =>
            {
                setup?.Invoke(x);
                Wire(x);
            });
            AudioController.Instance.SetLoopAndPlay(bgm);
            EngineHost.RunFrames(2);
            return events;
        }

        /// <summary>
        /// Fires a text event on the given track as if the music had reached it.
        /// </summary>
        private static void Fire(string bgm, string payload)
        {
            Koreographer.Instance.FireEvent(bgm, new KoreographyEvent(payload));
        }

        [Fact]
        public void P03FrameFlashesEachBeatAndTheGlowsEveryFourth()
        {
            List<SpriteRenderer> glows = new List<SpriteRenderer>();
            P03MusicEvents events = StartWithMusic<P03MusicEvents>("gbc_battle_p03", x =>
            {
                SpriteRenderer glow = Child<SpriteRenderer>(x, "Glow");
                glow.gameObject.AddComponent<ViewportRelativePosition>();
                glows.Add(glow);
                Set(x, "glows", glows);
                Set(x, "opponentFrameColor", Red);
            });
            SpriteRenderer frame = Get<SpriteRenderer>(events, "frame");

            // The frame flashes red on every beat, the glow only on every fourth.
            for (int beat = 1; beat <= 4; beat++)
            {
                Fire("gbc_battle_p03", "beat");
                Assert.Equal(Red, frame.color);
                Assert.Equal(beat == 4 ? Red : Color.white, glows[0].color);
            }
            // After a second the flash has faded to fully transparent.
            EngineHost.RunSeconds(1f);
            Assert.Equal(0f, frame.color.a, 3);
            AssertNoEngineErrors();
        }

        [Fact]
        public void LeshyHandsBobDownThenUp()
        {
            AnimatingSprite hand = null;
            LeshyMusicEvents events = StartWithMusic<LeshyMusicEvents>("gbc_battle_leshy", x =>
            {
                hand = Child<AnimatingSprite>(x, "Hand");
                Set(x, "sprites", new List<AnimatingSprite> { hand });
            });

            Fire("gbc_battle_leshy", "bob");
            // The first bob drops the hands by 0.02, and the next returns them to 0.
            Assert.Equal(-0.02f, hand.transform.localPosition.y, 4);
            Fire("gbc_battle_leshy", "bob");
            Assert.Equal(0f, hand.transform.localPosition.y, 4);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GrimoraEyesLightASlotPairOnBothRows()
        {
            GrimoraMusicEvents events = StartWithMusic<GrimoraMusicEvents>("gbc_battle_grimora");
            List<DiskCardGame.CardSlot> slots = DiskCardGame.BoardManager.Instance.AllSlotsCopy;

            // The payload is sent exactly as written, trailing space included.
            Fire("gbc_battle_grimora", "eyesOn2 ");

            // The lit pair is slot 1 and slot 5, one on each row, both showing eyesOnSprite1; slot
            // 0 stays unlit.
            Sprite eyes = Get<Sprite>(events, "eyesOnSprite1");
            Assert.Equal(eyes, Get<SpriteRenderer>(slots[1], "slotRenderer").sprite);
            Assert.Equal(eyes, Get<SpriteRenderer>(slots[5], "slotRenderer").sprite);
            Assert.NotEqual(eyes, Get<SpriteRenderer>(slots[0], "slotRenderer").sprite);
            AssertNoEngineErrors();
        }

        [Fact]
        public void MagnificusDancerEntersThenStrikesItsFrames()
        {
            // The dancer ends at dancePos2, set here to 1.5 so the move can be checked.
            MagnificusMusicEvents events = StartWithMusic<MagnificusMusicEvents>("gbc_battle_magnificus", x => Set(x, "dancePos2", 1.5f));
            SpriteRenderer dancer = Get<SpriteRenderer>(events, "dancer");
            Assert.False(dancer.enabled);

            Fire("gbc_battle_magnificus", "danceenter");
            // Long enough for the entry to finish.
            EngineHost.RunSeconds(1.1f);
            Assert.True(dancer.enabled);
            Assert.Equal(1.5f, dancer.transform.localPosition.x, 3);

            Fire("gbc_battle_magnificus", "dance1");
            // "dance1" shows the first dance frame, at index 0.
            Assert.Equal(Get<List<Sprite>>(events, "danceFrames")[0], dancer.sprite);
            AssertNoEngineErrors();
        }
    }
}
