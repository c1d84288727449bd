using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The player's cuffed arm, seen when looking down at the handcuff: it tugs at the cuff, or
    /// slips free once the power is cut.
    /// </summary>
    public class HandcuffArmAnimationController : Singleton<HandcuffArmAnimationController>
    {
        public void ShowAttemptEscape()
        {
            this.Show("attempt_escape");
        }

        public void ShowEscape()
        {
            this.Show("escape");
        }

        public void Hide()
        {
            this.armObject.SetActive(false);
        }

        private void Show(string animationId)
        {
            this.armObject.SetActive(true);
            this.anim.Play(animationId, 0, 0f);
        }

        [SerializeField]
        private GameObject armObject;

        [SerializeField]
        private Animator anim;
    }
}
