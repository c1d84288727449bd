using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Bobs the object about its starting local position: offset = amplitude * sin(time * speed).
    /// </summary>
    public class SineWaveMovement : ManagedBehaviour
    {
        private void Start()
        {
            this.startLocalPosition = base.transform.localPosition;
        }

        public override void ManagedUpdate()
        {
            base.transform.localPosition = this.startLocalPosition + this.amplitude * Mathf.Sin(Time.time * this.speed);
        }

        [SerializeField]
        private Vector3 amplitude = new Vector3(0f, 0.05f, 0f);

        [SerializeField]
        private float speed = 1f;

        private Vector3 startLocalPosition;
    }
}
