/*
 * Drives the colour of a SpriteRenderer on the same object, or of a UI Graphic if there is no
 * SpriteRenderer. Awake records the starting colour, each enable restarts the cycle, ManagedUpdate
 * flips to and from blinkColor on a timer, and OnDisable writes the recorded colour back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame
{
    /// <summary>
    /// While enabled, the sprite or text on this object switches between its own colour and
    /// blinkColor every blinkInterval seconds. Disabling puts its own colour back.
    /// </summary>
    public class BlinkColor : ManagedBehaviour
    {
        private void Awake()
        {
            // Read only once, so a colour set by other code after Awake is overwritten on the next
            // flip back or on disable.
            this.originalColor = this.GetColor();
        }

        protected override void OnEnable()
        {
            // Each enable starts on the original colour and waits a full interval before the first
            // flip.
            this.timer = 0f;
            this.blinking = false;
        }

        private void OnDisable()
        {
            this.SetColor(this.originalColor);
        }

        public override void ManagedUpdate()
        {
            this.timer += Time.deltaTime;
            if (this.timer >= this.blinkInterval)
            {
                // The timer restarts at zero and drops the overshoot. At 60 fps a 0.25 s interval
                // flips on about the 15th frame, so the period runs slightly long; an interval of
                // zero or less flips every frame.
                this.timer = 0f;
                this.blinking = !this.blinking;
                this.SetColor(this.blinking ? this.blinkColor : this.originalColor);
            }
        }

        private Color GetColor()
        {
            SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                return spriteRenderer.color;
            }
            Graphic graphic = base.GetComponent<Graphic>();
            if (graphic != null)
            {
                return graphic.color;
            }
            // With neither component, white is recorded and SetColor changes nothing.
            return Color.white;
        }

        private void SetColor(Color color)
        {
            SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.color = color;
                return;
            }
            Graphic graphic = base.GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = color;
            }
        }

        [SerializeField]
        private Color blinkColor = Color.white;

        [SerializeField]
        private float blinkInterval = 0.25f;

        private Color originalColor;

        private float timer;

        private bool blinking;
    }
}
