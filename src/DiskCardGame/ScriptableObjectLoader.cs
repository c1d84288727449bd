using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Loads every T under its Resources folder (Data/Cards for CardInfo, Data/Abilities for
    /// AbilityInfo, Data/Boons for BoonData, Data/Items for ItemData and ConsumableItemData,
    /// Data/StatIcons for StatIconInfo, Data/HoloMapWorlds for HoloMapWorldData, Data/CommandLineText
    /// for CommandLineTextSegment). AllData loads on first
    /// read; LoadData loads again.
    /// </summary>
    public class ScriptableObjectLoader<T> where T : UnityEngine.Object
    {
        public static List<T> AllData
        {
            get
            {
                if (ScriptableObjectLoader<T>.allData == null)
                {
                    ScriptableObjectLoader<T>.LoadData();
                }
                return ScriptableObjectLoader<T>.allData;
            }
        }

        public static void LoadData()
        {
            ScriptableObjectLoader<T>.allData = new List<T>(Resources.LoadAll<T>(ScriptableObjectLoader<T>.DataPath));
        }

        private static string DataPath
        {
            get
            {
                if (DATA_PATHS.TryGetValue(typeof(T), out string path))
                {
                    return path;
                }
                return "Data/" + typeof(T).Name;
            }
        }

        private static readonly Dictionary<Type, string> DATA_PATHS = new Dictionary<Type, string>
        {
            { typeof(CardInfo), "Data/Cards" },
            { typeof(AbilityInfo), "Data/Abilities" },
            { typeof(BoonData), "Data/Boons" },
            { typeof(ItemData), "Data/Items" },
            { typeof(ConsumableItemData), "Data/Items" },
            { typeof(StatIconInfo), "Data/StatIcons" },
            { typeof(HoloMapWorldData), "Data/HoloMapWorlds" },
            { typeof(CommandLineTextSegment), "Data/CommandLineText" }
        };

        private static List<T> allData;
    }
}
