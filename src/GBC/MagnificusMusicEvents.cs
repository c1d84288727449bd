/*
 * Moves a dancer sprite along the x axis and through a list of still frames in time with the
 * gbc_battle_magnificus track. Position events tween the dancer with its sprite animator on.
 * dance1 events instead show the next frame, give the dancer a small shake and turn the animator
 * off, so the two modes take turns.
 */
using DiskCardGame;
using SonicBloom.Koreo;
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
    public class MagnificusMusicEvents : GBCMusicEvents
    {
        protected override string BGMId => "gbc_battle_magnificus";

        [SerializeField]
        private float offscreenPos = 3f;

        [SerializeField]
        private SpriteRenderer dancer;

        [SerializeField]
        private AnimatingSprite spriteAnim;

        [SerializeField]
        private float dancePos1;

        [SerializeField]
        private float dancePos2;

        [SerializeField]
        private List<Sprite> danceFrames;

        private bool leftSide;
        /// <summary>
        /// Starts at -1, so the first dance1 event shows frame 0.
        /// </summary>
        private int frameIndex = -1;

        private void Awake()
        {
            dancer.enabled = false;
        }

        public override void OnMusicEvent(string eventId)
        {
            switch (eventId)
            {
                case "danceenter":
                    DanceToPosition(new Vector3(dancePos2, 0f, 0f));
                    break;

                case "dance1":
                    // Wraps around: with three frames, the sequence is 0, 1, 2, 0.
                    frameIndex++;
                    if (frameIndex >= danceFrames.Count)
                        frameIndex = 0;

                    SetFrame(danceFrames[frameIndex]);
                    break;

                case "move":
                    // leftSide starts false, so the first move goes to dancePos1 and the next one
                    // returns to dancePos2, where danceenter placed the dancer.
                    leftSide = !leftSide;
                    DanceToPosition(new Vector3(leftSide ? dancePos1 : dancePos2, 0f, 0f));
                    break;

                case "danceexit":
                    DanceToPosition(new Vector3(offscreenPos, 0f, 0f));
                    break;
            }
        }

        private void DanceToPosition(Vector3 pos)
        {
            dancer.enabled = true;
            spriteAnim.enabled = true;
            // Only local position is tweened, and every target passed in here has zero y and z.
            Pixelplacement.Tween.LocalPosition(dancer.transform, pos, 1f, 0f, Pixelplacement.Tween.EaseInOut);
        }

        private void SetFrame(Sprite frame)
        {
            Pixelplacement.Tween.Shake(dancer.transform, dancer.transform.localPosition, Vector2.one * 0.02f, 0.1f, 0f);
            dancer.sprite = frame;
            spriteAnim.enabled = false;
        }
    }
}
