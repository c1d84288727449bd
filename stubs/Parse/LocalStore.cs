// The stand-in's own back end for the Parse client: every saved object lives in one JSON file,
// <Application.persistentDataPath>/Parse/local-store.json, as class name -> object id -> fields.
// Users are kept under the class "_User" with the fields "username" and "password". The file is
// read for every request and written after every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Parse
{
    internal static class LocalStore
    {
        internal const string USER_CLASS = "_User";

        private static string FilePath => Path.Combine(Application.persistentDataPath, "Parse", "local-store.json");

        /// <summary>
        /// The saved objects of a class, in the order they were first saved.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, object>> GetClass(string className)
        {
            Dictionary<string, Dictionary<string, object>> objects;
            if (Load().TryGetValue(className, out objects))
            {
                return objects;
            }
            return new Dictionary<string, Dictionary<string, object>>();
        }

        /// <summary>
        /// Saves the fields under the object id, making a new id when it is null. Returns the id.
        /// </summary>
        internal static string Save(string className, string objectId, Dictionary<string, object> fields)
        {
            Dictionary<string, Dictionary<string, Dictionary<string, object>>> store = Load();
            Dictionary<string, Dictionary<string, object>> objects;
            if (!store.TryGetValue(className, out objects))
            {
                objects = new Dictionary<string, Dictionary<string, object>>();
                store[className] = objects;
            }
            if (objectId == null)
            {
                objectId = Guid.NewGuid().ToString("N").Substring(0, 10);
            }
            objects[objectId] = new Dictionary<string, object>(fields);
            Write(store);
            return objectId;
        }

        private static Dictionary<string, Dictionary<string, Dictionary<string, object>>> Load()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, object>>>>(File.ReadAllText(FilePath));
        }

        private static void Write(Dictionary<string, Dictionary<string, Dictionary<string, object>>> store)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
        }
    }
}
