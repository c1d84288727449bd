/*
 * Shows one of two objects for a door's open or closed state and keeps that state in the boolean
 * of the attached ObjectSaveState, so Start can restore it without sound or animation.
 */
using UnityEngine;

namespace GBC
{
    public class Door : ManagedBehaviour
    {
        [SerializeField]
        private GameObject openObject;

        [SerializeField]
        private GameObject closedObject;

        [SerializeField]
        private Animator darknessAnim;

        private SaveData.ObjectStateData SaveState
        {
            get
            {
                // Looked up on every access, so the door needs an ObjectSaveState component on the
                // same object.
                return GetComponent<ObjectSaveState>().State;
            }
        }

        public bool Open { get { return SaveState.boolVal; } }

        private void Start()
        {
            SetOpen(Open, true);
        }

        public void SetOpen(bool open, bool immediate = false)
        {
            openObject.SetActive(open);
            closedObject.SetActive(!open);

            // Only a non-immediate opening plays the crunch sound and the fade_in animation at
            // double speed; closing, or restoring on Start, instead toggles the darkness object so
            // it is active only while the door is closed.
            if (open && !immediate)
            {
                AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.6f, 0f);
                darknessAnim.Play("fade_in");
                darknessAnim.speed = 2f;
            }
            else
            {
                darknessAnim.gameObject.SetActive(!open);
            }

            SaveState.boolVal = open;
        }
    }
}
