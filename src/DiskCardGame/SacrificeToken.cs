using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// One blood token beside the board. A token is shown for each blood a card costs and turns
    /// over once a sacrifice pays for it.
    /// </summary>
    public class SacrificeToken : ManagedBehaviour
    {
        /// <summary>
        /// A token always appears unpaid.
        /// </summary>
        public void Show()
        {
            base.gameObject.SetActive(true);
            this.satisfied = false;
            if (this.anim != null)
            {
                this.anim.Play("show", 0, 0f);
                this.anim.SetBool("satisfied", false);
            }
        }

        public void Hide()
        {
            this.satisfied = false;
            base.gameObject.SetActive(false);
        }

        /// <summary>
        /// The token turns only when its state changes.
        /// </summary>
        public void SetSatisfied(bool satisfied)
        {
            if (satisfied != this.satisfied)
            {
                this.satisfied = satisfied;
                if (this.anim != null)
                {
                    this.anim.SetBool("satisfied", satisfied);
                }
            }
        }

        [SerializeField]
        private Animator anim;

        private bool satisfied;
    }
}
