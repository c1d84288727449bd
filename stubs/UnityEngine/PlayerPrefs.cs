// Stand-in for UnityEngine.PlayerPrefs: key/value settings kept in memory and written by Save() (and on quit) to
// PlayerPrefs.json under Application.persistentDataPath; read from there on first use.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null;
                    store = store ?? new Store();
                }
                return store;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Data.strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Data.strings[key] = value;
        }

        public static void Save()
        {
            if (store == null)
            {
                return;
            }
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }

        // Forgets what was not saved; the next use reads the file again.
        internal static void Reset()
        {
            store = null;
        }
    }
}
