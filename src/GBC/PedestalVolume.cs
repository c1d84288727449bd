/*
 * A puzzle pedestal whose three slider positions are read from wizard-temple save data at
 * pedestalIndex and compared with solution. Interacting while unsolved opens the PedestalUI.
 * Solving it, or interacting once it is solved while the linked NPC's flag is still false, plays a
 * transport sequence into another room. Once the puzzle is solved and the NPC flag is set, the gem
 * shows its solved sprite and the volume stops colliding.
 */
using DiskCardGame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GBC
{
    public class PedestalVolume : PlayerCollisionVolume
    {
        [SerializeField]
        private int[] solution = new int[3];

        [SerializeField]
        private int pedestalIndex;
        public int Index => pedestalIndex;

        [SerializeField]
        private PedestalUI pedestalUI;

        [Sirenix.OdinInspector.Title("Transport")]
        [SerializeField]
        private Transform transportRoom;
        [SerializeField]
        private Transform transportPlayerMarker;
        [SerializeField]
        private ObjectSaveState npcState;
        [SerializeField]
        private EventTrigger.TriggerEvent postTransportEvent;

        [Sirenix.OdinInspector.Title("Visual")]
        [SerializeField]
        private SpriteRenderer gemRenderer;

        [SerializeField]
        private Sprite solvedSprite;

        [SerializeField]
        private List<Sprite> activateGemFrames;

        private Sprite defaultSprite;

        private void Start()
        {
            defaultSprite = gemRenderer.sprite;
            UpdateShowDeactivated();
        }

        public bool IsSolved()
        {
            // Only the first three entries are compared, so solution and sliderPositions each need
            // at least three.
            int[] positions = SaveData.Data.wizardTemple.pedestals[pedestalIndex].sliderPositions;

            for (int i = 0; i < 3; i++)
            {
                if (positions[i] != solution[i])
                {
                    return false;
                }
            }

            return true;
        }

        public void UpdateShowDeactivated()
        {
            // Called on Start and after the wizard battle. It never switches back to the default
            // sprite; it only locks the pedestal once both conditions hold.
            if (IsSolved() && NPCDefeated())
            {
                gemRenderer.sprite = solvedSprite;
                SetCollisionEnabled(false);
            }
        }

        private bool NPCDefeated()
        {
            return npcState.State.boolVal;
        }

        protected override void OnPlayerInput()
        {
            if (!pedestalUI.Active)
            {
                Interact();
            }
        }

        private void Interact()
        {
            if (IsSolved())
            {
                if (!NPCDefeated())
                {
                    SaveManager.SaveToFile();
                    StartCoroutine(TransportSequence(0f));
                }
            }
            else
            {
                pedestalUI.SetPedestal(this);
                pedestalUI.Show();
                // Setting Closed to null drops handlers added by earlier opens, so closing the UI
                // calls OnUIClosed only once.
                pedestalUI.Closed = null;
                pedestalUI.Closed += OnUIClosed;
            }
        }

        private void OnUIClosed()
        {
            if (IsSolved())
            {
                // The 0.4 s delay is waited before the activate animation starts; a direct
                // interaction on a solved pedestal passes 0.
                StartCoroutine(TransportSequence(0.4f));
            }
        }

        private IEnumerator TransportSequence(float delay)
        {
            Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);
            GetComponent<Collider2D>().enabled = false;

            yield return new WaitForSeconds(delay);

            // After the delay, the loop fades to 0 over 1.2 s while two sounds play 0.6 s apart.
            // Then the hum loop starts at volume 0.55 and pitch 0.1, just before the room changes.
            GetComponent<Animator>().Play("activate", 0, 0f);
            AudioController.Instance.SetLoopVolume(0f, 1.2f, 0);
            AudioController.Instance.PlaySound2D("reverse_shorter", MixerGroup.None);
            yield return new WaitForSeconds(0.6f);
            AudioController.Instance.PlaySound2D("laser_fade", MixerGroup.None);

            yield return new WaitForSeconds(0.6f);
            AudioController.Instance.SetLoopAndPlay("sanctum_door_hum_alt", 0, true);
            AudioController.Instance.SetLoopVolumeImmediate(0.55f);
            AudioController.Instance.BaseLoopSource.pitch = 0.1f;

            RoomTransitionVolume.ChangeRoom(transportRoom, transportPlayerMarker.position);
            // About one transport in five (Random.value above 0.8) also plays the quick refocus
            // camera animation.
            if (UnityEngine.Random.value > 0.8f)
                Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");

            // The gem goes back to its default sprite after the move, replacing any frame set
            // through OnGemKeyframe.
            gemRenderer.sprite = defaultSprite;


            Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
            Singleton<PlayerMovementController>.Instance.SetEnabled(true); 
            GetComponent<Collider2D>().enabled = true;
            postTransportEvent?.Invoke(null);
        }

        private void OnGemKeyframe(int index)
        {
            gemRenderer.sprite = activateGemFrames[index];
        }
    }
}
