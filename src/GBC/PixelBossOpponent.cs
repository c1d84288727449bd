/*
 * Adds two lives, a skull life display and phase changes on top of PixelOpponent for every boss
 * here. Awake shows the starting lives. Each lost life shakes the scales and updates the skull.
 * After the scales reset, PostResetScalesSequence either runs the subclass's StartNewPhaseSequence
 * with the player's hand locked, or plays the defeat dialogue when no lives remain. Subclasses
 * supply the dialogue id and text box style.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public abstract class PixelBossOpponent : PixelOpponent
    {
        public override int StartingLives
        {
            get
            {
                return 2;
            }
        }

        protected abstract string DefeatedDialogueEventId { get; }

        protected abstract TextBox.Style TextBoxStyle { get; }

        private void Awake()
        {
            // Runs in Awake, so it uses StartingLives and not the live count.
            Singleton<PixelBossSkull>.Instance.ShowLives(this.StartingLives);
        }

        /// <summary>
        /// This override replaces PixelOpponent's version, so the win sound there is not played for
        /// bosses.
        /// </summary>
        public override IEnumerator LifeLostSequence()
        {
            (Singleton<LifeManager>.Instance.Scales as PixelScales).Shake();
            Singleton<PixelBossSkull>.Instance.ShowLives(this.NumLives);
            yield break;
        }

        public override IEnumerator PostResetScalesSequence()
        {
            if (this.NumLives > 0)
            {
                // Each hand access is null-checked, so a phase can run even when no PlayerHand
                // singleton is present.
                if (Singleton<PlayerHand>.Instance != null)
                {
                    Singleton<PlayerHand>.Instance.PlayingLocked = true;
                }
                // The hand stays locked until the whole phase sequence has finished.
                yield return this.StartNewPhaseSequence();
                if (Singleton<PlayerHand>.Instance != null)
                {
                    Singleton<PlayerHand>.Instance.PlayingLocked = false;
                }
            }
            else
            {
                yield return this.DefeatedDialogueEvent();
            }
            yield break;
        }

        protected virtual IEnumerator StartNewPhaseSequence()
        {
            yield break;
        }
        private IEnumerator DefeatedDialogueEvent()
        {
            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent(DefeatedDialogueEventId, TextBoxStyle, DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop, true);
            yield break;
        }
    }
}
