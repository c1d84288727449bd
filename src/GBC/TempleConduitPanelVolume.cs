/*
 * Interactable conduit panel whose solved flag and slot value live in an object save state. Input
 * opens the conduit UI, assigns this panel a slot based on its counterpart panel, hands the panel
 * to the UI and turns off its collision. SetSolved saves the solved state, and OnClosedNotSolved
 * turns collision back on. A solved panel shows its solved sprite and keeps collision off.
 */
using UnityEngine;

namespace GBC
{
    public class TempleConduitPanelVolume : PlayerCollisionVolume
    {
        [SerializeField]
        private ConduitPanelUI conduitUI;

        [SerializeField]
        private int puzzleGroupIndex;

        [SerializeField]
        private TempleConduitPanelVolume counterpartPanel;

        [SerializeField]
        private ObjectSaveState saveState;

        [SerializeField]
        private SpriteRenderer panelRenderer;

        [SerializeField]
        private Sprite solvedSprite;

        public bool Solved => saveState.State.boolVal;

        public int GroupIndex => saveState.State.intVal;

        /// <summary>
        /// Each puzzle group holds two puzzles: group 3 with slot 1 gives index 7.
        /// </summary>
        public int PuzzleIndex => (puzzleGroupIndex * 2) + saveState.State.intVal;

        private void Start()
        {
            UpdateShowSolved(Solved);
        }

        public void SetSolved()
        {
            saveState.State.boolVal = true;
            UpdateShowSolved(Solved);
            // The file is written right after the flag is set, so the solved state is saved.
            SaveManager.SaveToFile(true);

            AudioController.Instance.PlaySound2D("crushBlip4", MixerGroup.None, 1f);
        }

        public void OnClosedNotSolved()
        {
            SetCollisionEnabled(true);
        }

        protected override void OnPlayerInput()
        {
            if (!conduitUI.Active && !Solved)
            {
                // The slot is assigned first, so PuzzleIndex already reflects it when the panel is
                // handed to the UI.
                AssignGroupIndex();
                conduitUI.Show();
                conduitUI.AssignConduitPanel(this);
                SetCollisionEnabled(false);
            }
        }

        private void AssignGroupIndex()
        {
            // This panel takes the slot the counterpart does not hold. A counterpart at 1 or below
            // 0 gives this panel 0, and a counterpart at 0 gives it 1. Any counterpart value above
            // 1 leaves this panel's slot unchanged.
            if (counterpartPanel.GroupIndex < 0 || counterpartPanel.GroupIndex == 1)
            {
                saveState.State.intVal = 0;
            }
            else if (counterpartPanel.GroupIndex == 0)
            {
                saveState.State.intVal = 1;
            }
        }

        private void UpdateShowSolved(bool solved)
        {
            // An unsolved panel changes nothing here, so collision keeps its current state.
            if (solved)
            {
                panelRenderer.sprite = solvedSprite;
                SetCollisionEnabled(false);
            }
        }
    }
}
