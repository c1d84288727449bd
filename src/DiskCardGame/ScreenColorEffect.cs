using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A full-screen colour overlay. Its intensity is the overlay's alpha, which moves towards the
    /// target at the given speed in alpha per second: float.MaxValue is instant, 1 takes a second
    /// from clear to full, 0 leaves it where it is.
    /// </summary>
    public class ScreenColorEffect : ScreenEffect
    {
        [SerializeField]
        private SpriteRenderer colorRenderer;

        private float targetIntensity;

        private float intensitySpeed;

        public void SetColor(Color c)
        {
            this.colorRenderer.color = new Color(c.r, c.g, c.b, this.colorRenderer.color.a);
        }

        /// <summary>
        /// Sets the alpha at once and makes it the target, so a running fade stops there.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            this.targetIntensity = alpha;
            this.ApplyAlpha(alpha);
        }

        public override void SetIntensity(float intensity, float speed)
        {
            this.targetIntensity = intensity;
            this.intensitySpeed = speed;
        }

        public override void ManagedUpdate()
        {
            float alpha = this.colorRenderer.color.a;
            if (alpha != this.targetIntensity)
            {
                float step = this.intensitySpeed * Time.deltaTime;
                if (Mathf.Abs(this.targetIntensity - alpha) <= step)
                {
                    this.ApplyAlpha(this.targetIntensity);
                }
                else
                {
                    this.ApplyAlpha(alpha + Mathf.Sign(this.targetIntensity - alpha) * step);
                }
            }
        }

        private void ApplyAlpha(float alpha)
        {
            Color color = this.colorRenderer.color;
            this.colorRenderer.color = new Color(color.r, color.g, color.b, alpha);
        }
    }
}
