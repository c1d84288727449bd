/*
 * Shows the version string and, every late update, pins its x position anchorXOffset world units
 * right of the camera's bottom-right viewport corner. The y position is left as it is.
 */
using DiskCardGame;
using GBC;
using UnityEngine;

namespace GBC
{
    public class StartScreenVersionText : ManagedBehaviour
    {
        [SerializeField]
        private VersionInfo versionInfo;

        [SerializeField]
        private float anchorXOffset = 0.4f;

        [SerializeField]
        private PixelText pixelText;

        private void Start()
        {
            pixelText.SetText(versionInfo.version, false);
        }

        public override void ManagedLateUpdate()
        {
            transform.localPosition = GetLocalPos();
        }

        private Vector2 GetLocalPos()
        {
            // Converted into parent space; requires a parent and a main camera.
            Vector2 worldPoint = (Vector2)Camera.main.ViewportToWorldPoint(new Vector2(1f, 0f)) + new Vector2(anchorXOffset, 0f);
            return new Vector2(transform.parent.InverseTransformPoint(worldPoint).x, transform.localPosition.y);
        }
    }
}
