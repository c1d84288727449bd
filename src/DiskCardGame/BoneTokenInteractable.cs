using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A bone token lying on the table, one per bone the player holds.
    /// </summary>
    public class BoneTokenInteractable : MainInputInteractable
    {
        public override CursorType CursorType
        {
            get
            {
                return CursorType.Point;
            }
        }

        /// <summary>
        /// The token stops colliding, rises off the table and is destroyed once out of sight.
        /// </summary>
        public void FlyOffBoard()
        {
            this.SetEnabled(false);
            Rigidbody tokenRB = base.GetComponent<Rigidbody>();
            if (tokenRB != null)
            {
                tokenRB.isKinematic = true;
            }
            Tween.Position(base.transform, base.transform.position + Vector3.up * 3f + Vector3.forward * 2f, 0.3f, 0f, Tween.EaseIn);
            Object.Destroy(base.gameObject, 0.35f);
        }
    }
}
