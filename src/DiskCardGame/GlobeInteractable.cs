/*
 * Turns a globe on each click and eases its yaw toward the new target every frame through
 * ManagedUpdate.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class GlobeInteractable : CabinInteractable
    {
        [SerializeField]
        private Transform globe;

        private int rotationDegrees;

        private float[] rotations = new float[3] { 0f, 180f, 270f };

        private float currentRotation;

        private float intendedRotation;

        private void Start()
        {
            // currentRotation starts at 0, so on the first frames the globe eases from yaw 0 up to
            // this starting yaw.
            intendedRotation = globe.localEulerAngles.y;
        }

        protected override void OnCursorSelectStart()
        {
            if (PrerequisitesMet)
            {
                AudioController.Instance.PlaySound3D("woodbox_slide", MixerGroup.ExplorationSFX, globe.transform.position, 0.8f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), new AudioParams.Repetition(0.05f, ""));
                rotationDegrees++;
                // Each click adds a full turn plus a cycling offset: clicks 1, 2, 3 give
                // 360+180=540, 720+270=990 and 1080+0=1080, so the globe always spins forward.
                intendedRotation = 360f * rotationDegrees + rotations[rotationDegrees % rotations.Length];
            }
        }

        public override void ManagedUpdate()
        {
            // Moving a fraction of the remaining gap each frame gives an ease-out that slows near
            // the target.
            currentRotation = Mathf.Lerp(currentRotation, intendedRotation, Time.deltaTime * 5f);
            globe.localEulerAngles = new Vector3(globe.localEulerAngles.x, currentRotation, globe.localEulerAngles.z);
        }
    }
}
