using UnityEngine;

namespace GBC
{
    /// <summary>
    /// Keeps the object at a fixed point of viewportCam's view (0,0 bottom-left, 1,1 top-right),
    /// keeping its own z.
    /// </summary>
    public class ViewportRelativePosition : ManagedBehaviour
    {
        public override void ManagedLateUpdate()
        {
            if (this.viewportCam != null)
            {
                Vector3 worldPoint = this.viewportCam.ViewportToWorldPoint(this.viewportPosition);
                base.transform.position = new Vector3(worldPoint.x, worldPoint.y, base.transform.position.z);
            }
        }

        public Camera viewportCam;

        [SerializeField]
        private Vector2 viewportPosition = new Vector2(0.5f, 0.5f);
    }
}
