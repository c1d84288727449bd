using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The cabin host across the table: his two arms, the masks he wears, his eyes and hair, and
    /// the olive branch he holds out to surrender.
    /// </summary>
    public class LeshyAnimationController : OpponentAnimationController
    {
        /// <summary>
        /// The 'as' cast yields null when the shared opponent controller is of another type.
        /// </summary>
        public static new LeshyAnimationController Instance
        {
            get
            {
                return Singleton<OpponentAnimationController>.Instance as LeshyAnimationController;
            }
        }

        public Arm LeftArm
        {
            get
            {
                return this.leftArm;
            }
        }

        public Arm RightArm
        {
            get
            {
                return this.rightArm;
            }
        }

        public Transform Head
        {
            get
            {
                return this.headAnim.transform;
            }
        }

        /// <summary>
        /// The mask on the face, or null.
        /// </summary>
        public GameObject CurrentMask { get; private set; }

        /// <summary>
        /// While set, SetEyesAnimated leaves the eyes as they are.
        /// </summary>
        public bool EyeAnimationsDisabled { get; set; }

        /// <summary>
        /// Replaces any mask already worn. The mask prefab path comes from the enum name, e.g.
        /// "MaskProspector". Unless immediate, the mask rises onto the face over 0.5 s.
        /// </summary>
        public void PutOnMask(LeshyAnimationController.Mask mask, bool immediate = false)
        {
            if (this.CurrentMask != null)
            {
                UnityEngine.Object.Destroy(this.CurrentMask);
            }
            this.CurrentMask = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/Opponents/Leshy/Masks/Mask" + mask.ToString()));
            this.ParentObjectToFace(this.CurrentMask.transform);
            if (!immediate)
            {
                this.CurrentMask.transform.localPosition = Vector3.down * 2f;
                Tween.LocalPosition(this.CurrentMask.transform, Vector3.zero, 0.5f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
            }
        }

        /// <summary>
        /// Lowers the mask out of view and destroys it. Does nothing without a mask.
        /// </summary>
        public IEnumerator TakeOffMask()
        {
            if (this.CurrentMask != null)
            {
                GameObject mask = this.CurrentMask;
                this.CurrentMask = null;
                Tween.LocalPosition(mask.transform, Vector3.down * 2f, 0.4f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
                yield return new WaitForSeconds(0.5f);
                UnityEngine.Object.Destroy(mask);
            }
            yield break;
        }

        /// <summary>
        /// Turns the worn mask around to show the given mask on its other side.
        /// </summary>
        public void FlipMask(LeshyAnimationController.Mask mask)
        {
            this.PutOnMask(mask, true);
            this.CurrentMask.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            Tween.LocalRotation(this.CurrentMask.transform, Vector3.zero, 0.5f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
        }

        public void SetMaskShown(bool shown)
        {
            if (this.CurrentMask != null)
            {
                this.CurrentMask.SetActive(shown);
            }
        }

        public void ShowBonelordMask()
        {
            this.bonelordMask.SetActive(true);
        }

        /// <summary>
        /// Fixes obj to the face, at the face's position and rotation.
        /// </summary>
        public void ParentObjectToFace(Transform obj)
        {
            obj.parent = this.faceParent;
            obj.localPosition = Vector3.zero;
            obj.localRotation = Quaternion.identity;
        }

        public void SetEyesAnimated(bool animated)
        {
            if (!this.EyeAnimationsDisabled)
            {
                this.eyesAnim.SetBool("animated", animated);
            }
        }

        /// <summary>
        /// The first call keeps the scene's texture for ResetEyesTexture.
        /// </summary>
        public void SetEyesTexture(Texture texture)
        {
            if (!this.eyesTextureChanged)
            {
                this.defaultEyesTexture = this.eyesRenderer.material.mainTexture;
                this.eyesTextureChanged = true;
            }
            this.eyesRenderer.material.mainTexture = texture;
        }

        public void ResetEyesTexture()
        {
            if (this.eyesTextureChanged)
            {
                this.eyesRenderer.material.mainTexture = this.defaultEyesTexture;
                this.eyesTextureChanged = false;
            }
        }

        public void SetHairColor(Color color)
        {
            this.hairRenderer.material.color = color;
        }

        public void HideArms()
        {
            this.leftArm.SetHidden(true);
            this.rightArm.SetHidden(true);
        }

        /// <summary>
        /// Destroys whatever the hands are holding.
        /// </summary>
        public void ClearHeldObjects()
        {
            foreach (Transform heldObjectParent in this.heldObjectParents)
            {
                foreach (Transform heldObject in heldObjectParent)
                {
                    UnityEngine.Object.Destroy(heldObject.gameObject);
                }
            }
        }

        public void SetOliveBranchInteractable(bool interactable)
        {
            this.oliveBranch.SetEnabled(interactable);
        }

        /// <summary>
        /// Waits for the player to click the olive branch, then calls takenCallback.
        /// </summary>
        public IEnumerator WaitUntilOliveBranchTaken(Action takenCallback)
        {
            bool taken = false;
            this.oliveBranch.CursorSelectEnded = delegate(MainInputInteractable i)
            {
                taken = true;
            };
            yield return new WaitUntil(() => taken);
            this.oliveBranch.CursorSelectEnded = null;
            takenCallback();
        }

        [Header("Leshy")]
        [SerializeField]
        private Arm leftArm;

        [SerializeField]
        private Arm rightArm;

        [SerializeField]
        private Transform faceParent;

        [SerializeField]
        private GameObject bonelordMask;

        [SerializeField]
        private Animator eyesAnim;

        [SerializeField]
        private Renderer eyesRenderer;

        [SerializeField]
        private Renderer hairRenderer;

        [SerializeField]
        private List<Transform> heldObjectParents = new List<Transform>();

        [SerializeField]
        private MainInputInteractable oliveBranch;

        private Texture defaultEyesTexture;

        private bool eyesTextureChanged;

        public enum Mask
        {
            Prospector,
            Angler,
            Trapper,
            Trader,
            Woodcarver,
            Doctor
        }

        /// <summary>
        /// One of the host's arms. It is hidden until an animation plays on it, and can be moved
        /// away from its rest position, e.g. to reach a card slot.
        /// </summary>
        public class Arm : ManagedBehaviour
        {
            public void PlayAnimation(string animationId)
            {
                this.SetHidden(false);
                this.anim.Play(animationId, 0, 0f);
            }

            public void SetTrigger(string trigger)
            {
                this.anim.SetTrigger(trigger);
            }

            public void SetBool(string boolName, bool value)
            {
                this.anim.SetBool(boolName, value);
            }

            public void SetHidden(bool hidden)
            {
                base.gameObject.SetActive(!hidden);
            }

            /// <summary>
            /// Moves the arm to its rest position plus offset (world space).
            /// </summary>
            public void OffsetPosition(Vector3 offset, float duration)
            {
                this.ReadRestPosition();
                Tween.Position(base.transform, this.restPosition + offset, duration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
            }

            public void ResetPosition(float duration, bool immediate)
            {
                this.ReadRestPosition();
                if (immediate)
                {
                    base.transform.position = this.restPosition;
                    return;
                }
                Tween.Position(base.transform, this.restPosition, duration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
            }

            /// <summary>
            /// Waits until the player clicks the offered hand. The hand can be clicked even while
            /// the cursor's interaction is disabled, as it is at the end of the goodbye.
            /// </summary>
            public IEnumerator WaitForHandshake()
            {
                bool shook = false;
                this.hand.SetEnabled(true);
                Singleton<InteractionCursor>.Instance.DisabledInteractionExceptions.Add(this.hand);
                this.hand.CursorSelectEnded = delegate(MainInputInteractable i)
                {
                    shook = true;
                };
                yield return new WaitUntil(() => shook);
                this.hand.CursorSelectEnded = null;
                Singleton<InteractionCursor>.Instance.DisabledInteractionExceptions.Remove(this.hand);
                this.hand.SetEnabled(false);
            }

            /// <summary>
            /// The rest position is where the arm is before it is first moved.
            /// </summary>
            private void ReadRestPosition()
            {
                if (!this.restPositionRead)
                {
                    this.restPositionRead = true;
                    this.restPosition = base.transform.position;
                }
            }

            [SerializeField]
            private Animator anim;

            [SerializeField]
            private MainInputInteractable hand;

            private Vector3 restPosition;

            private bool restPositionRead;
        }
    }
}
