using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A behaviour carried by one particular card, such as a talking card. Besides the battle
    /// triggers it hears about moments outside battle: being shown for a choice, chosen for a merge,
    /// removal or deck trial, or found while exploring.
    /// </summary>
    public abstract class SpecialCardBehaviour : TriggerReceiver
    {
        /// <summary>
        /// Looked up on every access, so it is null when the object holds no card.
        /// </summary>
        protected Card Card
        {
            get
            {
                return base.GetComponent<Card>();
            }
        }

        /// <summary>
        /// Null when the card is not a playable card, for example a card shown for selection.
        /// </summary>
        protected PlayableCard PlayableCard
        {
            get
            {
                return base.GetComponent<PlayableCard>();
            }
        }

        public virtual IEnumerator OnShownForCardSelect(bool forPositiveEffect)
        {
            yield break;
        }

        public virtual IEnumerator OnSelectedForCardMergeHost()
        {
            yield break;
        }

        public virtual IEnumerator OnSelectedForCardRemoval()
        {
            yield break;
        }

        public virtual IEnumerator OnSelectedForDeckTrial()
        {
            yield break;
        }

        public virtual IEnumerator OnDiscoverInExploration()
        {
            yield break;
        }
    }
}
