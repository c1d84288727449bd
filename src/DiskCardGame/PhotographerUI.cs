/*
 * Initialize stores the snapshot manager and wires the five buttons to it. It shows either the
 * three subject buttons or the restore button, depending on whether a snapshot exists. Every click
 * path ends by setting CompletedInteraction, the flag this screen exposes. Initialize must run
 * before any click, since it assigns both the handlers and the manager. OnDestroy takes back the
 * cursor exceptions that Initialize added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The drone's camera screen. Without a stored snapshot the player photographs the board, the
    /// scales or the items; with one, the player restores it, which uses it up. Closing, taking
    /// or restoring completes the interaction.
    /// </summary>
    public class PhotographerUI : ManagedBehaviour
    {
        [SerializeField]
        private GenericMainInputInteractable boardButton;

        [SerializeField]
        private GenericMainInputInteractable scalesButton;

        [SerializeField]
        private GenericMainInputInteractable itemsButton;

        [SerializeField]
        private GenericMainInputInteractable restoreButton;

        [SerializeField]
        private GenericMainInputInteractable closeButton;

        private PhotographerSnapshotManager snapshotManager;

        /// <summary>
        /// Starts empty, so OnDestroy removes nothing when Initialize never ran.
        /// </summary>
        private List<InteractableBase> buttons = new List<InteractableBase>();

        /// <summary>
        /// Set by close, take or restore, and never reset here, so each screen serves one
        /// interaction.
        /// </summary>
        public bool CompletedInteraction { get; private set; }

        public void Initialize(PhotographerSnapshotManager snapshotManager)
        {
            this.snapshotManager = snapshotManager;
            // Read once: the buttons shown follow the snapshot state at the moment Initialize
            // runs.
            bool hasSnapshot = snapshotManager.HasSnapshot;
            this.boardButton.gameObject.SetActive(!hasSnapshot);
            this.scalesButton.gameObject.SetActive(!hasSnapshot);
            this.itemsButton.gameObject.SetActive(!hasSnapshot);
            this.restoreButton.gameObject.SetActive(hasSnapshot);
            // Plain assignment replaces any earlier handler rather than stacking another one.
            this.boardButton.CursorSelectStarted = delegate
            {
                this.TakeSnapshot(PhotographerSnapshotManager.SnapshotSubject.Board);
            };
            this.scalesButton.CursorSelectStarted = delegate
            {
                this.TakeSnapshot(PhotographerSnapshotManager.SnapshotSubject.Scales);
            };
            this.itemsButton.CursorSelectStarted = delegate
            {
                this.TakeSnapshot(PhotographerSnapshotManager.SnapshotSubject.Items);
            };
            this.restoreButton.CursorSelectStarted = delegate
            {
                this.RestoreSnapshot();
            };
            this.closeButton.CursorSelectStarted = delegate
            {
                this.CompletedInteraction = true;
            };
            // The drone sequence keeps the cursor's interaction disabled while this screen is up,
            // so the buttons are listed as exceptions until the screen is destroyed.
            this.buttons = new List<InteractableBase> { this.boardButton, this.scalesButton, this.itemsButton, this.restoreButton, this.closeButton };
            Singleton<InteractionCursor>.Instance.DisabledInteractionExceptions.AddRange(this.buttons);
        }

        private void OnDestroy()
        {
            // Skips the cleanup when no cursor instance remains.
            if (Singleton<InteractionCursor>.Instance != null)
            {
                // Removes every entry matching one of this screen's buttons, duplicates included.
                Singleton<InteractionCursor>.Instance.DisabledInteractionExceptions.RemoveAll((InteractableBase x) => this.buttons.Contains(x));
            }
        }

        private void TakeSnapshot(PhotographerSnapshotManager.SnapshotSubject subject)
        {
            // The shutter sound plays before the manager takes the snapshot.
            AudioController.Instance.PlaySound2D("camera_photo_click", MixerGroup.None, 1f, 0f, null, null, null, null, false);
            this.snapshotManager.TakeSnapshot(subject);
            this.CompletedInteraction = true;
        }

        private void RestoreSnapshot()
        {
            // The revert is taken from the current snapshot, so it runs before ClearSnapshot
            // discards it.
            this.snapshotManager.RevertToCurrentSnapshot();
            this.snapshotManager.ClearSnapshot();
            this.CompletedInteraction = true;
        }
    }
}
