/*
 * After the battle is won, OnDefeated runs a sequence that disables the battle volume, freezes the
 * player and refreshes the pedestal's solved look. It then plays a room transition and the unlock
 * dialogue, opens the stairs door, restores control, and saves the player's position and the game.
 */
using DiskCardGame;
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class WizardNPC : ManagedBehaviour
    {
        [SerializeField]
        private string unlockDoorDialogueId;

        [SerializeField]
        private PedestalVolume pedestal;

        [SerializeField]
        private RoomTransitionVolume roomTransition;

        [SerializeField]
        private Door stairsDoor;

        [SerializeField]
        private CardBattleNPC npcVolume;

        [SerializeField]
        private DialogueSpeaker speaker;

        public void OnDefeated()
        {
            StartCoroutine(DefeatedSequence());
        }

        private IEnumerator DefeatedSequence()
        {
            npcVolume.enabled = false;
            yield return new WaitForSeconds(0.1f);

            Singleton<PlayerMovementController>.Instance.SetEnabled(false); 
            
            yield return new WaitForSeconds(0.25f);

            pedestal.UpdateShowDeactivated();
            yield return roomTransition.TransitionSequence();

            // Disabled again after the transition, so movement stays off during the dialogue
            // whatever state the transition left it in.
            Singleton<PlayerMovementController>.Instance.SetEnabled(false); 
            yield return new WaitForSeconds(0.4f);

            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent(
                unlockDoorDialogueId,
                style: TextBox.Style.Magic,
                speaker: speaker,
                screenPosition: TextBox.ScreenPosition.OppositeOfPlayer,
                adjustAudioVolume: true);

            yield return new WaitForSeconds(0.25f);
            // Opened without immediate, so the door plays its sound and fade and stores its open
            // state before the save below.
            stairsDoor.SetOpen(true);

            npcVolume.enabled = true;
            Singleton<PlayerMovementController>.Instance.SetEnabled(true);

            Singleton<PlayerMovementController>.Instance.UpdatePositionInSaveFile();
            SaveManager.SaveToFile();
        }
    }
}
