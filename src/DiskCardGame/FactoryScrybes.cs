using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The three scrybes met in the factory. Shown for the finale, the cabin host stands alone at
    /// first and the other two step in later.
    /// </summary>
    public class FactoryScrybes : ManagedBehaviour
    {
        public LeshyAnimationController leshy;

        public GrimoraAnimationController grimora;

        public MagnificusAnimationController magnificus;

        public Animator magnificusArm;

        public GameObject newGameCard;

        public void Show()
        {
            base.gameObject.SetActive(true);
            this.grimora.gameObject.SetActive(false);
            this.magnificus.gameObject.SetActive(false);
            this.magnificusArm.gameObject.SetActive(false);
        }

        public void EnterOtherScrybes()
        {
            this.grimora.gameObject.SetActive(true);
            this.magnificus.gameObject.SetActive(true);
        }
    }
}
