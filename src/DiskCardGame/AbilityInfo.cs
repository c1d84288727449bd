using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Data for one ability (sigil): its rulebook text, power level, where it may appear and how
    /// it behaves. Loaded from Resources by AbilitiesUtil.
    /// </summary>
    [CreateAssetMenu(fileName = "AbilityInfo", menuName = "Cards/AbilityInfo", order = 2)]
    public class AbilityInfo : ScriptableObject
    {
        public Ability ability;

        [Header("Rulebook")]
        public string rulebookName;

        [SerializeField]
        [TextArea]
        private string rulebookDescription;

        /// <summary>
        /// Shown in the pixel game when the ability triggers; "[creature]" stands for the card.
        /// </summary>
        public string triggerText;

        public List<AbilityMetaCategory> metaCategories = new List<AbilityMetaCategory>();

        public DialogueEvent.LineSet abilityLearnedDialogue;

        [Header("Behaviour")]
        public int powerLevel;

        public bool opponentUsable;

        /// <summary>
        /// Passive abilities add no trigger receiver to the card; other code checks for them.
        /// </summary>
        public bool passive;

        public bool activated;

        public bool conduit;

        public bool canStack;

        [Header("Icons")]
        public bool flipYIfOpponent;

        public Sprite pixelIcon;

        public Sprite customFlippedPixelIcon;

        public Mesh mesh3D;

        public string LocalizedRulebookDescription
        {
            get
            {
                return Localization.Translate(rulebookDescription);
            }
        }
    }
}
