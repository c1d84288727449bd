using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A stone the player presses to confirm a choice. Enter raises it and makes it pressable, Exit
    /// lowers it again; WaitUntilConfirmation ends when it is pressed while raised.
    /// </summary>
    public class ConfirmStoneButton : HighlightedInteractable
    {
        [SerializeField]
        private Animator anim;

        private bool confirmed;

        public void Enter()
        {
            base.gameObject.SetActive(true);
            this.anim.Play("enter", 0, 0f);
            base.SetEnabled(true);
            this.ShowState(HighlightedInteractable.State.Interactable, false, 0.15f);
        }

        public void Exit()
        {
            this.anim.Play("exit", 0, 0f);
            base.SetEnabled(false);
            this.ShowState(HighlightedInteractable.State.NonInteractable, false, 0.15f);
        }

        public void SetStoneInactive()
        {
            base.gameObject.SetActive(false);
        }

        public IEnumerator WaitUntilConfirmation()
        {
            this.confirmed = false;
            yield return new WaitUntil(() => this.confirmed);
        }

        protected override void OnCursorSelectStart()
        {
            if (base.Enabled)
            {
                this.confirmed = true;
                this.anim.Play("press", 0, 0f);
                AudioController.Instance.PlaySound3D("stone_object_hit", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
                this.Exit();
            }
        }
    }
}
