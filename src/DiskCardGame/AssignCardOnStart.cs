/*
 * On Start, looks up a card definition by the name of the serialized cardInfo and passes it to the
 * attached card. It can first tag that definition with a card-merge modification, and can
 * afterwards turn off the card's interaction.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class AssignCardOnStart : ManagedBehaviour
    {
        [SerializeField]
        private CardInfo cardInfo;

        [SerializeField]
        private Card card;
        
        [SerializeField]
        private bool showCardMergeEmission;
        
        [SerializeField]
        private bool disableCardInteraction;

        private void Start()
        {
            // The serialized cardInfo supplies only its name; the merge mod below is added to the
            // info this lookup returns.
            var actualCardInfo = CardLoader.GetCardByName(cardInfo.name);

            if (showCardMergeEmission)
            {
                var mod = new CardModificationInfo()
                {
                    fromCardMerge = true
                };
                actualCardInfo.Mods.Add(mod);
            }

            card.SetInfo(actualCardInfo);

            // Runs after SetInfo, so interaction is disabled on the card once it already shows its
            // info.
            if (disableCardInteraction)
                card.SetInteractionEnabled(false);
        }
    }
}
