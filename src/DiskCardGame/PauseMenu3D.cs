/*
 * Adds camera handling for the 3D scenes to the shared pause menu. When pausing or unpausing, it
 * moves both cursors to their positions right away and hides or shows the orthographic UI camera.
 */
using GBC;
using UnityEngine;

namespace DiskCardGame
{
    public class PauseMenu3D : PauseMenu
    {
        [SerializeField]
        private Camera orthographicUICamera;
        [SerializeField]
        private InteractionCursor mainCursor;

        protected override void OnPausedChange(bool paused)
        {
            // Put cursors immediately at their positions to avoid a trail between moving between 2d and 3d
            if (mainCursor != null)
            {
                // Skipped entirely when no main cursor is assigned; pauseCursor is then not
                // touched either.
                mainCursor.ClearTrail();
                pauseCursor.ClearTrail();
                mainCursor.UpdatePosition();
                pauseCursor.UpdatePosition();
            }

            SetOrthographicCameraVisible(!paused);
        }

        protected override void Shake()
        {
            Singleton<CameraEffects>.Instance.Shake(0.01f, 0.25f);
        }

        private void SetOrthographicCameraVisible(bool visible)
        {
            if (orthographicUICamera != null)
            {
                // A culling mask of 0 makes the camera render nothing while paused; when visible,
                // it draws only the OrthographicUI layer.
                orthographicUICamera.cullingMask = visible ? LayerMask.GetMask(new string[] { "OrthographicUI" }) : 0;
            }
        }
    }
}
