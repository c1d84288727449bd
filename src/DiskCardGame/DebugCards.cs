/*
 * Holds inspector-edited debug settings for a player deck, with no logic of its own: either an
 * explicit card list or a generated deck at a chosen tier, plus boons, card modifications and
 * side-deck abilities.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class DebugCards : SerializedMonoBehaviour
    {
        [SerializeField]
        private bool generateDeck;

        /// <summary>
        /// Shown in the inspector only while generateDeck is off; deckTier below is the opposite
        /// case, so only one of the two is editable at a time.
        /// </summary>
        [HideIf("generateDeck", true)]
        [SerializeField]
        private List<CardInfo> playerDeck;

        [ShowIf("generateDeck", true)]
        [SerializeField]
        private int deckTier;

        [SerializeField]
        private List<BoonData> addBoons;

        [SerializeField]
        private List<CardModificationInfo> cardMods = new List<CardModificationInfo>();

        [SerializeField]
        private List<Ability> sideDeckAbilities = new List<Ability>();
    }
}
