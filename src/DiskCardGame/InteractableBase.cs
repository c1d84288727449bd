using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Base of everything the interaction cursor can hover. SetEnabled switches the collider that
    /// the cursor's raycast finds (2D or 3D, by CollisionIs2D), so a disabled interactable is never
    /// hovered.
    /// </summary>
    public abstract class InteractableBase : ManagedBehaviour
    {
        private bool interactionEnabled = true;

        public bool Enabled
        {
            get
            {
                return this.interactionEnabled;
            }
        }

        public virtual CursorType CursorType
        {
            get
            {
                return CursorType.Default;
            }
        }

        protected virtual bool CollisionIs2D
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Enabling is refused while CanEnable is false, and the interactable is disabled instead.
        /// The matching hook runs on every call.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            bool newEnabled = enabled && this.CanEnable();
            this.interactionEnabled = newEnabled;
            if (this.CollisionIs2D)
            {
                Collider2D collider2D = base.GetComponent<Collider2D>();
                if (collider2D != null)
                {
                    collider2D.enabled = newEnabled;
                }
            }
            else
            {
                Collider collider = base.GetComponent<Collider>();
                if (collider != null)
                {
                    collider.enabled = newEnabled;
                }
            }
            if (newEnabled)
            {
                this.OnInteractionEnabled();
            }
            else
            {
                this.OnInteractionDisabled();
            }
        }

        public virtual void CursorEnter()
        {
        }

        public virtual void CursorStay()
        {
        }

        public virtual void CursorExit()
        {
        }

        public virtual void CursorDragOff()
        {
        }

        public virtual void ClearDelegates()
        {
        }

        protected virtual bool CanEnable()
        {
            return true;
        }

        protected virtual void OnInteractionEnabled()
        {
        }

        protected virtual void OnInteractionDisabled()
        {
        }
    }
}
