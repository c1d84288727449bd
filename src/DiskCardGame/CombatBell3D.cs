using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The combat bell on the 3D table. It rests beside the board during battles and slides off
    /// the table between them.
    /// </summary>
    public class CombatBell3D : CombatBell
    {
        /// <summary>
        /// The position the bell has on its first call is its place beside the board.
        /// </summary>
        public void SetBesideBoard(bool besideBoard, bool immediate = false)
        {
            if (!this.positionRecorded)
            {
                this.besideBoardPosition = base.transform.localPosition;
                this.positionRecorded = true;
            }
            Vector3 target = besideBoard ? this.besideBoardPosition : (this.besideBoardPosition + this.offBoardOffset);
            Tween.Cancel(base.transform.GetInstanceID());
            if (immediate)
            {
                base.transform.localPosition = target;
            }
            else
            {
                Tween.LocalPosition(base.transform, target, 0.25f, 0f, Tween.EaseInOut);
            }
        }

        public void PlayShakeAnimation()
        {
            if (this.Anim != null)
            {
                this.Anim.Play("shake", 0, 0f);
            }
        }

        protected override void OnBellPressed()
        {
            if (this.Anim != null)
            {
                this.Anim.Play("ring", 0, 0f);
            }
        }

        private Animator Anim
        {
            get
            {
                if (this.anim == null)
                {
                    this.anim = base.GetComponentInChildren<Animator>();
                }
                return this.anim;
            }
        }

        [SerializeField]
        private Animator anim;

        [SerializeField]
        private Vector3 offBoardOffset = new Vector3(-4f, 0f, 0f);

        private Vector3 besideBoardPosition;

        private bool positionRecorded;
    }
}
