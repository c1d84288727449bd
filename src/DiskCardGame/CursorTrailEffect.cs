using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A trail behind a moving cursor or sprite: the last few positions of this object while
    /// enabled. Disabling or CleanupTrail empties it, so no trail is left between two places.
    /// </summary>
    public class CursorTrailEffect : ManagedBehaviour
    {
        [SerializeField]
        private int trailLength = 6;

        private List<Vector3> trailPositions = new List<Vector3>();

        public override bool UpdateWhenPaused
        {
            get
            {
                return true;
            }
        }

        public override void ManagedLateUpdate()
        {
            this.trailPositions.Add(base.transform.position);
            while (this.trailPositions.Count > this.trailLength)
            {
                this.trailPositions.RemoveAt(0);
            }
        }

        public void CleanupTrail()
        {
            this.trailPositions.Clear();
        }

        private void OnDisable()
        {
            this.CleanupTrail();
        }
    }
}
