using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Drives the opponent figure across the table: head animations, where the head looks, the
    /// head's offset and the body's turn. Scene-specific hosts derive from it.
    /// </summary>
    public class OpponentAnimationController : Singleton<OpponentAnimationController>
    {
        [SerializeField]
        protected Animator headAnim;

        [SerializeField]
        private Transform bodyParent;

        /// <summary>
        /// Where the head sits, relative to its rest position, while the player walks around.
        /// </summary>
        [SerializeField]
        private Vector3 explorationHeadOffset;

        private Transform lookTarget;

        private Vector3 lookOffset;

        private bool headSteady;

        private Vector3 defaultHeadPosition;

        private Quaternion defaultHeadRotation;

        private Vector3 defaultBodyRotation;

        private bool restPoseRead;

        /// <summary>
        /// While there is a look target, the head turns a step toward it each frame.
        /// </summary>
        public override void ManagedLateUpdate()
        {
            if (this.lookTarget != null && !this.headSteady)
            {
                Transform head = this.headAnim.transform;
                Vector3 direction = this.lookTarget.position + this.lookOffset - head.position;
                if (direction != Vector3.zero)
                {
                    head.rotation = Quaternion.LookRotation(Vector3.Lerp(head.forward, direction.normalized, Mathf.Clamp01(Time.deltaTime * 6f)));
                }
            }
        }

        public void PlayHeadAnim(string anim)
        {
            this.headAnim.Play(anim, 0, 0f);
        }

        public void SetHeadTrigger(string trigger)
        {
            this.headAnim.SetTrigger(trigger);
        }

        public void SetHeadBool(string boolName, bool value)
        {
            this.headAnim.SetBool(boolName, value);
        }

        /// <summary>
        /// A steady head ignores the look target, e.g. while something is fitted to the face.
        /// </summary>
        public void SetHeadSteady(bool steady)
        {
            this.headSteady = steady;
            if (steady)
            {
                this.ResetHeadRotation();
            }
        }

        public void SetLookTarget(Transform target, Vector3 offset)
        {
            this.ReadRestPose();
            this.lookTarget = target;
            this.lookOffset = offset;
        }

        public void ClearLookTarget()
        {
            this.lookTarget = null;
            this.ResetHeadRotation();
        }

        /// <summary>
        /// In exploration mode the head follows the player around the room; leaving it clears the
        /// look target. Either way the head moves to that mode's offset.
        /// </summary>
        public void SetExplorationMode(bool explorationMode)
        {
            if (explorationMode)
            {
                this.SetExplorationModeLookTarget();
            }
            else
            {
                this.ClearLookTarget();
            }
            this.ResetHeadOffset(explorationMode);
        }

        /// <summary>
        /// Moves the head to its rest position plus offset over 0.25 s, or at once.
        /// </summary>
        public void SetHeadOffset(Vector3 offset, bool immediate)
        {
            this.ReadRestPose();
            Transform head = this.headAnim.transform;
            if (immediate)
            {
                head.localPosition = this.defaultHeadPosition + offset;
                return;
            }
            Tween.LocalPosition(head, this.defaultHeadPosition + offset, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
        }

        public virtual void ResetHeadOffset(bool explorationMode)
        {
            this.SetHeadOffset(explorationMode ? this.explorationHeadOffset : Vector3.zero, false);
        }

        public void SetBodyRotation(Vector3 rotation, float duration)
        {
            this.ReadRestPose();
            Tween.LocalRotation(this.bodyParent, rotation, duration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
        }

        public void ResetBodyRotation(float duration)
        {
            this.ReadRestPose();
            this.SetBodyRotation(this.defaultBodyRotation, duration);
        }

        protected virtual void SetExplorationModeLookTarget()
        {
            this.SetLookTarget(Singleton<ViewManager>.Instance.CameraParent, Vector3.zero);
        }

        /// <summary>
        /// The rest pose is read the first time it is needed, from the pose the scene gave.
        /// </summary>
        private void ReadRestPose()
        {
            if (!this.restPoseRead)
            {
                this.restPoseRead = true;
                this.defaultHeadPosition = this.headAnim.transform.localPosition;
                this.defaultHeadRotation = this.headAnim.transform.localRotation;
                // Not every figure has a body that turns.
                if (this.bodyParent != null)
                {
                    this.defaultBodyRotation = this.bodyParent.localEulerAngles;
                }
            }
        }

        private void ResetHeadRotation()
        {
            this.ReadRestPose();
            this.headAnim.transform.localRotation = this.defaultHeadRotation;
        }
    }
}
