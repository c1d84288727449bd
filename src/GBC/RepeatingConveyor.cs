using UnityEngine;

namespace GBC
{
    /// <summary>
    /// Moves the children along moveDirection at moveSpeed units per second. A child that has
    /// travelled loopLength from its start is moved back by loopLength, so the belt repeats.
    /// </summary>
    public class RepeatingConveyor : ManagedBehaviour
    {
        private void Start()
        {
            this.startPositions = new Vector3[base.transform.childCount];
            for (int i = 0; i < this.startPositions.Length; i++)
            {
                this.startPositions[i] = base.transform.GetChild(i).localPosition;
            }
        }

        public override void ManagedUpdate()
        {
            Vector3 step = this.moveDirection.normalized * (this.moveSpeed * Time.deltaTime);
            for (int i = 0; i < this.startPositions.Length && i < base.transform.childCount; i++)
            {
                Transform child = base.transform.GetChild(i);
                Vector3 position = child.localPosition + step;
                if ((position - this.startPositions[i]).magnitude >= this.loopLength)
                {
                    position -= this.moveDirection.normalized * this.loopLength;
                }
                child.localPosition = position;
            }
        }

        [SerializeField]
        private Vector3 moveDirection = Vector3.right;

        [SerializeField]
        private float moveSpeed = 0.5f;

        [SerializeField]
        private float loopLength = 1f;

        private Vector3[] startPositions = new Vector3[0];
    }
}
