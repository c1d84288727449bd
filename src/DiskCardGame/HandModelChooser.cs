using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Holds the models of the player's hand under the held cards and shows the chosen one.
    /// </summary>
    public class HandModelChooser : ManagedBehaviour
    {
        /// <summary>
        /// The animator of the chosen model, or of this object when no models are listed.
        /// </summary>
        public Animator Anim
        {
            get
            {
                GameObject model = this.ChosenModel;
                return (model != null) ? model.GetComponentInChildren<Animator>(true) : base.GetComponentInChildren<Animator>(true);
            }
        }

        /// <summary>
        /// Only the chosen model is ever shown; the others stay hidden.
        /// </summary>
        public void SetHandShown(bool shown)
        {
            for (int i = 0; i < this.handModels.Count; i++)
            {
                this.handModels[i].SetActive(shown && i == this.chosenModelIndex);
            }
        }

        private GameObject ChosenModel
        {
            get
            {
                if (this.chosenModelIndex >= 0 && this.chosenModelIndex < this.handModels.Count)
                {
                    return this.handModels[this.chosenModelIndex];
                }
                return null;
            }
        }

        [SerializeField]
        private List<GameObject> handModels = new List<GameObject>();

        [SerializeField]
        private int chosenModelIndex;
    }
}
