/*
 * An NPC that plays a dialogue event when the player interacts with it. A coroutine disables the
 * NPC's collision and the player's movement, plays the event, then runs PostDialogueSequence, a
 * hook that subclasses override, before restoring both. The runningDialogue flag keeps a second
 * input from starting an overlapping sequence.
 */
using System.Collections;
using UnityEngine;


using UnityEngine.EventSystems;

using DiskCardGame;

namespace GBC
{
    public class DialogueNPC : PlayerCollisionVolume
    {
        [SerializeField]
        private string dialogueId;

        [SerializeField]
        protected TextBox.ScreenPosition screenPosition = TextBox.ScreenPosition.OppositeOfPlayer;

        [SerializeField]
        protected DialogueSpeaker speaker;

        [Header("Textbox Params")]

        [SerializeField]
        protected TextBox.Style textboxStyle;

        private bool runningDialogue;

        /// <summary>
        /// Affects only conversations started after the call, because DialogueSequence reads the id
        /// when it begins.
        /// </summary>
        public void ChangeDialogueId(string newId)
        {
            dialogueId = newId;
        }

        protected override void OnPlayerInput()
        {
            if (!runningDialogue)
            {
                StartCoroutine(DialogueSequence());
            }
        }

        private IEnumerator DialogueSequence()
        {
            runningDialogue = true;

            SetCollisionEnabled(false);
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);

            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent(dialogueId, textboxStyle, speaker, null, screenPosition);

            // Runs while movement and collision are still locked, so subclass sequences also keep
            // the player still.
            yield return PostDialogueSequence();

            Singleton<PlayerMovementController>.Instance.SetEnabled(true);
            SetCollisionEnabled(true);

            runningDialogue = false;
        }

        protected virtual IEnumerator PostDialogueSequence()
        {
            yield break;
        }
    }
}
