/*
 * Sets the finale boss. It opens with a single dialogue event and, on a lost life, raises NumLives
 * while it is below 2 and sets LostLife. The skull update and scale shake are left to the base
 * PixelBossOpponent.
 */
using System.Collections;
using DiskCardGame;

namespace GBC
{
    public class PixelP03FinaleBossOpponent : PixelBossOpponent
    {
        public bool LostLife
        {
            get;
            private set;
        }

        protected override string DefeatedDialogueEventId
        {
            get
            {
                return "";
            }
        }

        protected override TextBox.Style TextBoxStyle
        {
            get
            {
                return TextBox.Style.Tech;
            }
        }

        public override IEnumerator IntroSequence(EncounterData encounter)
        {
            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("Part2FinaleBattle1", TextBox.Style.Tech, DialogueSpeaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
            yield break;
        }

        public override IEnumerator LifeLostSequence()
        {
            // When NumLives is 1, it goes back to 2 here.
            if (this.NumLives < 2)
            {
                this.NumLives++;
            }
            this.LostLife = true;
            // This method is not an iterator. The increment and flag therefore happen on the call
            // itself, before the caller starts the returned base sequence, so the skull shows the
            // raised count.
            return base.LifeLostSequence();
        }
    }
}
