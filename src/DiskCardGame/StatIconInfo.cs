using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Data for a special stat icon, a stat that is worked out during play (such as the number
    /// of ants) and shown in place of the printed number. Loaded from Resources on first use.
    /// </summary>
    [CreateAssetMenu(fileName = "StatIconInfo", menuName = "Cards/StatIconInfo", order = 3)]
    public class StatIconInfo : ScriptableObject
    {
        public SpecialStatIcon iconType;

        public bool appliesToAttack;

        public bool appliesToHealth;

        [Header("Rulebook")]
        public string rulebookName;

        [TextArea]
        public string rulebookDescription;

        public List<AbilityMetaCategory> metaCategories = new List<AbilityMetaCategory>();

        [Header("Icons")]
        public Texture iconGraphic;

        public Sprite pixelIconGraphic;

        /// <summary>
        /// Returns null when no loaded icon data has this type.
        /// </summary>
        public static StatIconInfo GetIconInfo(SpecialStatIcon icon)
        {
            return ScriptableObjectLoader<StatIconInfo>.AllData.Find((StatIconInfo x) => x.iconType == icon);
        }

        /// <summary>
        /// Looks the icon up by its enum name, as rulebook page ids hold it. A null or unknown
        /// name gives null.
        /// </summary>
        public static StatIconInfo GetIconInfo(string iconName)
        {
            return ScriptableObjectLoader<StatIconInfo>.AllData.Find((StatIconInfo x) => x.iconType.ToString() == iconName);
        }

        public static bool IconAppliesToAttack(SpecialStatIcon icon)
        {
            return GetIconInfo(icon).appliesToAttack;
        }

        public static bool IconAppliesToHealth(SpecialStatIcon icon)
        {
            return GetIconInfo(icon).appliesToHealth;
        }
    }
}
