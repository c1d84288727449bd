/*
 * A draggable puzzle card that carries a power value, or acts as a breaker, and moves between its
 * start position and a slot. Placing it tweens it to the slot and then makes the UI recompute
 * circuits. Unslotting tweens it back home and re-enables it.
 */
using DiskCardGame;
using GBC;
using Pixelplacement;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GBC
{
    public class ConduitPanelUICard : SlottableUIElement
    {
        [SerializeField]
        private bool isBreaker;

        [HideIf("isBreaker")]
        [SerializeField]
        private int powerValue;

        public bool IsBreaker { get { return isBreaker; } }

        public int PowerValue
        {
            get
            {
                // A breaker always reports 0, whatever powerValue holds.
                return isBreaker ? 0 : powerValue;
            }
        }

        [SerializeField]
        private ConduitPanelUI conduitUI;

        [SerializeField]
        private SpriteRenderer pixelBorder;

        [SerializeField]
        private GameObject leftPoweredIcon;

        [SerializeField]
        private GameObject rightPoweredIcon;

        public void Shake()
        {
            // Cancels any running tween on this transform so repeated shakes restart instead of
            // stacking.
            Tween.Cancel(transform.GetInstanceID());
            Tween.Shake(transform, transform.localPosition, Vector2.one * 0.025f, 0.3f, 0f, Tween.LoopType.None, null, null, true);
        }

        public void PlaceInSlot(ConduitPanelUISlot slot)
        {
            SetSelected(false);
            // The card is marked slotted and disabled right away, but circuits only update when
            // the move finishes.
            Slotted = true;
            slot.Card = this;
            SetEnabled(false);
            enabled = false;
            Tween.Position(transform, slot.transform.position, 0.15f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
            {
                // Runs after the 0.15 s move, so power values reflect the card's new slot.
                conduitUI.ShakeAll();
                conduitUI.Puzzle.UpdateCircuits();
                AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.6f);
            }, true);
        }

        public void ShowPowered(bool left, bool right)
        {
            leftPoweredIcon.SetActive(left);
            rightPoweredIcon.SetActive(right);
        }

        protected override void OnUnslotted()
        {
            AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.5f);
            // Selection and enabled state come back only after the 0.2 s return to StartPosition.
            Tween.LocalPosition(transform, StartPosition, 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
            {
                SetSelected(false);
                enabled = true;
            }, true);
        }

        protected override void OnSelected()
        {
            AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.5f);
            conduitUI.OnCardSelected(this);
        }

        protected override void OnCursorEnter()
        {
            pixelBorder.gameObject.SetActive(true);
        }

        protected override void OnCursorExit()
        {
            pixelBorder.gameObject.SetActive(false);
        }

        protected override void OnInteractionDisabled()
        {
            pixelBorder.gameObject.SetActive(false);
        }
    }
}
