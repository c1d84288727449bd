/*
 * Runs a scripted encounter at a casket. When triggered, it opens the eyes animation, freezes the
 * player and pauses the music loop. It then plays one of two dialogues, chosen by whether the obol
 * has been found, and closes the eyes and restores control. If the obol was found, it records the
 * obol as given, disables the container's collision, slides the casket aside and later unlocks an
 * achievement. On load, Start reapplies that end state when the given flag is already set,
 * snapping the casket into place without the tween.
 */
using DiskCardGame;
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class BonelordCasketEvent : ManagedBehaviour
    {
        [SerializeField]
        private DialogueSpeaker speaker;

        [SerializeField]
        private AnimatingSprite bonelordEyes;

        [SerializeField]
        private ContainerVolume container;

        private void Start()
        {
            if (StoryEventsData.EventCompleted(StoryEvent.GBCObolGiven))
            {
                CustomCoroutine.WaitThenExecute(0.1f, () =>
                {
                    container.SetCollisionEnabled(false);
                });

                MoveCasket(true);
            }
        }

        public void TriggerEvent()
        {
            StartCoroutine(ObolEvent());
        }

        private IEnumerator ObolEvent()
        {
            bonelordEyes.Reversed = false;
            bonelordEyes.StartFromBeginning();

            Singleton<PlayerMovementController>.Instance.SetEnabled(false);

            AudioController.Instance.SetLoopPaused(true);

            yield return new WaitForSeconds(1.5f);

            // The same found flag gates the give-and-move branch at the end, so the dialogue and
            // the outcome match within one run.
            string id = StoryEventsData.EventCompleted(StoryEvent.GBCObolFound) ? "BonelordCasketGiveObol" : "BonelordCasket";
            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent(id, TextBox.Style.Neutral, speaker, null, TextBox.ScreenPosition.ForceBottom, true);

            yield return new WaitForSeconds(0.25f);

            // Reversed playback runs the eyes animation backwards, closing them after the
            // dialogue.
            bonelordEyes.Reversed = true;
            bonelordEyes.StartAnimating();

            yield return new WaitForSeconds(1f);

            AudioController.Instance.SetLoopPaused(false);

            container.SetOpen(false, false);

            Singleton<PlayerMovementController>.Instance.SetEnabled(true);

            // Movement and audio are restored before this branch, so the player can move while the
            // casket slides.
            if (StoryEventsData.EventCompleted(StoryEvent.GBCObolFound))
            {
                // Setting the given flag here is what makes Start snap the casket aside on later
                // loads.
                StoryEventsData.SetEventCompleted(DiskCardGame.StoryEvent.GBCObolGiven, true, true);
                container.SetCollisionEnabled(false);
                MoveCasket();
                AudioController.Instance.PlaySound2D("tombstones_lowering", MixerGroup.GBCSFX);
                yield return new WaitForSeconds(2f);
                AchievementManager.Unlock(Achievement.PART2_SPECIAL3);
            }
        }

        private void MoveCasket(bool immediate = false)
        {
            // The target is relative to the current position: x = 2.0 becomes 1.56, and each call
            // shifts another 0.44 units left, taking 3 seconds when animated.
            Vector3 pos = transform.position + Vector3.left * 0.44f;
            if (immediate)
            {
                transform.position = pos;
            }
            else
            {
                Pixelplacement.Tween.Position(transform, pos, 3f, 0f, Pixelplacement.Tween.EaseInOut);
            }
        }
    }
}
