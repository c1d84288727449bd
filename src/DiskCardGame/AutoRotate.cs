using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Spins the object about its local axis at rotateSpeed degrees per second while enabled.
    /// </summary>
    public class AutoRotate : ManagedBehaviour
    {
        public override void ManagedUpdate()
        {
            base.transform.localEulerAngles += this.axis * (this.rotateSpeed * Time.deltaTime);
        }

        public float rotateSpeed = 90f;

        [SerializeField]
        private Vector3 axis = Vector3.up;
    }
}
