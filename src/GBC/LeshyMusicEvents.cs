using UnityEngine;

namespace GBC
{
    public class LeshyMusicEvents : GBCMusicEvents
    {
        protected override string BGMId => "gbc_battle_leshy";

        [SerializeField]
        private System.Collections.Generic.List<AnimatingSprite> sprites;

        [SerializeField]
        private AnimatingSprite handSprite;

        private bool bobUp;

        protected override void Start()
        {
            // base.Start begins waiting to subscribe, and the sprites all start stopped.
            base.Start();

            sprites.ForEach(x => x.Stop());

            // make sure we haven't wandered into another state
            if (AudioController.Instance.BaseLoopSource.clip.name != BGMId)
            {
                Destroy(gameObject);
            }
        }

        public override void OnMusicEvent(string eventId)
        {
            switch (eventId)
            {
                // all its hand open
                case "allopen":
                    ShowSprites();
                    break;

                // all of its hands close
                case "allclose":
                    HideSprites();
                    break;

                // flash all sprites
                case "flash":
                    FlashSprites();
                    break;

                // moves all its hands up or down, literally in sync with beat
                case "bob":
                    {
                        // Alternates between +0.02 and -0.02, so the hands return to place every
                        // two bobs. bobUp starts false, so the first bob moves down.
                        foreach (var s in sprites)
                        {
                            s.transform.localPosition += new Vector3(0f, bobUp ? 0.02f : -0.02f, 0f);
                        }

                        bobUp = !bobUp;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each sprite jumps to its last frame and then plays in reverse, giving a quick flash back
        /// to the start frame.
        /// </summary>
        private void FlashSprites()
        {
            foreach (var s in sprites)
            {
                if (s != handSprite) // he has a looping cursed hand so it won't work with the bit
                {
                    s.Reversed = false;
                    s.SkipToEnd();
                    s.Reversed = true;
                    s.StartAnimating();
                }
            }
        }

        private void ShowSprites()
        {
            foreach (var s in sprites)
            {
                s.Reversed = false;
                s.StartFromBeginning();
            }
        }

        private void HideSprites()
        {
            foreach (var s in sprites)
            {
                s.Reversed = true;
                s.StartAnimating();
            }
        }
    }
}
