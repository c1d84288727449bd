/*
 * Asset that describes one boon: its kind, a minor-effect flag, the name, description and textures
 * shown to the player, and its rulebook text.
 */
using UnityEngine;

namespace DiskCardGame
{
    [CreateAssetMenu(fileName = "CardInfo", menuName = "Cards/BoonInfo", order = 3)]
    public class BoonData : ScriptableObject
    {
        public enum Type
        {
            None,

            DoubleDraw,
            TutorDraw,
            SquirrelPower,
            StartingGoat,
            StartingTrees,
            StartingBones,
            MinorStartingBones,

            /// <summary>
            /// Sits after the last real kind, so its value equals the number of members declared
            /// before it, None included.
            /// </summary>
            NUM_TYPES
        }

        public Type type;
        public bool minorEffect;

        [Header("Displayed Info")]
        public string displayedName;
        [TextArea]
        public string description;
        public Texture cardArt;
        public Texture icon;

        [Header("Rulebook")]
        [TextArea]
        public string rulebookEntry;
    }
}
