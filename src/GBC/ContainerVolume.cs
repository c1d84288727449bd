/*
 * A container that opens when the player reads its message. The base class's message flow calls
 * OnPreMessage, which opens the container, and later OnPostMessage, which fires the pickup event.
 * The open flag lives in the ObjectSaveState. Start restores the sprite and collider from that
 * flag without sound or shake.
 */
using UnityEngine;


using Pixelplacement;
using DiskCardGame;
using UnityEngine.EventSystems;

namespace GBC
{
    public class ContainerVolume : DisplayTextVolume
    {
        [Header("Container")]
        [SerializeField]
        private ObjectSaveState saveState;

        [SerializeField]
        private SpriteRenderer containerRenderer;

        [SerializeField]
        private Sprite openSprite;

        [SerializeField]
        private Sprite closedSprite;

        [SerializeField]
        private Vector2 shakeIntensity = new Vector2(0.05f, 0f);

        [SerializeField]
        private float shakeDuration = 0.1f;

        [SerializeField]
        private EventTrigger.TriggerEvent pickupEvent;

        /// <summary>
        /// Reads the saved flag directly, so it always reflects whatever SetOpen last wrote.
        /// </summary>
        public bool Open => saveState.State.boolVal;

        private void Start()
        {
            SetOpen(Open, true);
        }

        protected override void OnPreMessage() 
        {
            SetOpen(true);
        }

        protected override void OnPostMessage() 
        {
            pickupEvent?.Invoke(null);
        }

        public void SetOpen(bool open, bool immediate=false)
        {
            // Writes the saved flag first, so the sprite, collider and persisted state never
            // disagree after this call.
            saveState.State.boolVal = open;
            containerRenderer.sprite = open ? openSprite : closedSprite;

            // While open, the container's own collider is off, so the volume stops taking
            // collisions.
            GetComponent<Collider2D>().enabled = !open;

            // With immediate set, sound and shake are skipped; Start uses this to restore state on
            // load.
            if (!immediate)
            {
                AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.35f);
                Tween.Shake(containerRenderer.transform, Vector3.zero, shakeIntensity, shakeDuration, 0f);
            }
        }
    }
}
