/*
 * Flashes a frame sprite on every beat event of the gbc_battle_p03 track, in the player's or the
 * opponent's colour depending on whose turn it is, and fades it to transparent over one second.
 * Every fourth beat also flashes the glow sprites and fades them over two seconds.
 */
using DiskCardGame;
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
    public class P03MusicEvents : GBCMusicEvents
    {
        [SerializeField]
        private SpriteRenderer frame;

        [SerializeField]
        private List<SpriteRenderer> glows;

        [SerializeField]
        private Color playerFrameColor;

        [SerializeField]
        private Color opponentFrameColor;

        /// <summary>
        /// Counts down from 4: beats 4, 8, 12 and so on light the glows, and the count then resets
        /// to 4.
        /// </summary>
        private int beatCount = 4;

        protected override string BGMId => "gbc_battle_p03";

        private void Awake()
        {
            // set custom sprite glows to relative to viewport
            glows.ForEach(x => x.GetComponent<ViewportRelativePosition>().viewportCam = Camera.main);
        }

        public override void OnMusicEvent(string eventId)
        {
            if (eventId == "beat")
            {
                frame.color = Singleton<TurnManager>.Instance.IsPlayerTurn ? playerFrameColor : opponentFrameColor;
                // Stopping the frame's running tween first keeps the new flash from competing with
                // the previous fade.
                Pixelplacement.Tween.Stop(frame.GetInstanceID());
                Pixelplacement.Tween.Color(frame, new Color(frame.color.r, frame.color.g, frame.color.b, 0f), 1f, 0f, Pixelplacement.Tween.EaseIn);

                beatCount--;
                if (beatCount == 0)
                {
                    beatCount = 4;
                    foreach (SpriteRenderer glow in glows)
                    {
                        glow.color = Singleton<TurnManager>.Instance.IsPlayerTurn ? playerFrameColor : opponentFrameColor;
                        Pixelplacement.Tween.Color(glow, new Color(glow.color.r, glow.color.g, glow.color.b, 0f), 2f, 0f, Pixelplacement.Tween.EaseIn);
                    }
                }
            }
        }
    }
}
