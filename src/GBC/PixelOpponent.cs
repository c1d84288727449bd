/*
 * Sets the base opponent for these battles. It loads blueprints from the "Part2" subfolder, plays
 * a win sound on each life lost, and creates its DialogueSpeaker at run time.
 * InitializeDialogueSpeaker must be called before any sequence that passes DialogueSpeaker to the
 * dialogue handler.
 */
using System.Collections;
using DiskCardGame;

namespace GBC
{
    public class PixelOpponent : Opponent
    {
        public DialogueSpeaker DialogueSpeaker
        {
            get;
            private set;
        }

        protected override string BlueprintSubfolderName
        {
            get
            {
                return "Part2";
            }
        }

        public void InitializeDialogueSpeaker(DialogueSpeaker.Params paramsObject)
        {
            this.DialogueSpeaker = base.gameObject.AddComponent<DialogueSpeaker>();
            // The intro sound id is blanked before the params are applied, whatever the caller
            // set.
            paramsObject.introSoundId = "";
            this.DialogueSpeaker.ApplyParams(paramsObject);
        }

        public override IEnumerator LifeLostSequence()
        {
            AudioController.Instance.PlaySound2D("gbc_battle_win", MixerGroup.None, 1f, 0f, null, null, null, null, false);
            yield break;
        }
    }
}
