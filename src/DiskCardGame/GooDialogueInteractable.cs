/*
 * Base for objects the player clicks to hear a dialogue event. A click starts the sequence only
 * when the linked zoom is not mid-zoom; the sequence calls OnStartDialogue, disables cursor
 * interaction and the zoom, plays the event that the subclass picks in GetDialogueId, then calls
 * OnEndDialogue and re-enables both.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    public abstract class GooDialogueInteractable : MainInputInteractable
    {
        [SerializeField]
        private ZoomInteractable zoomInteractable;

        public override CursorType CursorType => CursorType.Point;

        protected override void OnCursorSelectStart()
        {
            if (!zoomInteractable.Zooming)
            {
                StartCoroutine(DialogueSequence());
            }
        }

        protected virtual void OnStartDialogue()
        {
        }

        protected virtual void OnEndDialogue()
        {
        }

        /// <summary>
        /// The hooks bracket the whole sequence, and interaction and zoom stay off until the
        /// dialogue coroutine completes.
        /// </summary>
        private IEnumerator DialogueSequence()
        {
            OnStartDialogue();
            Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
            zoomInteractable.enabled = false;
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(GetDialogueId());
            OnEndDialogue();
            Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
            zoomInteractable.enabled = true;
        }

        protected abstract string GetDialogueId();

        /// <summary>
        /// Links a dialogue event id to the story event that must be completed before it can be
        /// chosen.
        /// </summary>
        protected class DialogueEventPrerequisitePair
        {
            public string eventId;

            public StoryEvent prerequisiteEvent;

            public DialogueEventPrerequisitePair(string eventId, StoryEvent prerequisiteEvent)
            {
                this.eventId = eventId;
                this.prerequisiteEvent = prerequisiteEvent;
            }

            public bool PrerequisitesMet()
            {
                return StoryEventsData.EventCompleted(prerequisiteEvent);
            }
        }
    }
}
