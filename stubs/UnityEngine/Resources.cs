// Stand-in for UnityEngine.Resources: loads from the Resources/ folder beside the program. A text file loads as a
// TextAsset (path without extension); <path>.json loads as a ScriptableObject of the asked type, its fields filled
// from the JSON (a string where an engine object is expected is loaded as a Resources path); a host or test can
// register objects (prefabs) under a path. Missing art (sprites, textures, materials, sounds, fonts...) loads as a
// blank object of the asked type named after the file. Each path loads once; later loads return the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, List<Object>> loaded = new Dictionary<string, List<Object>>();

        /// <summary>
        /// Unity merges every folder named Resources in the project. This stub reads only the one
        /// under the program's base directory.
        /// </summary>
        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // Host side: makes an object loadable under a path. A GameObject becomes a prefab (see EngineHost.MakePrefab).
        public static void Register(string path, Object obj)
        {
            if (obj is GameObject go)
            {
                EngineHost.MakePrefab(go);
            }
            registered[Normalize(path)] = obj;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            path = Normalize(path);
            // Unity has no registry. Here a registered object wins over a file at the same path.
            // If it neither is nor, as a GameObject, carries the asked type, the lookup goes on to
            // files.
            if (registered.TryGetValue(path, out Object held))
            {
                Object fit = Fit(held, type);
                if (fit != null)
                {
                    return fit;
                }
            }
            if (loaded.TryGetValue(path, out List<Object> previous))
            {
                foreach (Object obj in previous)
                {
                    if (obj != null && type.IsInstanceOfType(obj))
                    {
                        return obj;
                    }
                }
            }
            Object made = Make(path, type);
            if (made != null)
            {
                if (!loaded.TryGetValue(path, out List<Object> list))
                {
                    loaded[path] = list = new List<Object>();
                }
                list.Add(made);
            }
            return made;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Normalize(path);
            List<T> found = new List<T>();
            HashSet<string> seen = new HashSet<string>();
            string prefix = path.Length == 0 ? string.Empty : path + "/";
            foreach (KeyValuePair<string, Object> pair in registered)
            {
                if ((pair.Key == path || pair.Key.StartsWith(prefix)) && Fit(pair.Value, typeof(T)) is T fit)
                {
                    found.Add(fit);
                    seen.Add(pair.Key);
                }
            }
            string folder = Path.Combine(Root, path);
            if (Directory.Exists(folder))
            {
                List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
                    string assetPath = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    // Unlike Unity's LoadAll, files are listed only when asked as Object,
                    // TextAsset or a ScriptableObject type with a .json file, so sprites or sounds
                    // in the folder are skipped. Registered objects come first, then files in
                    // ordinal path order.
                    if (seen.Add(assetPath) && FileFits(file, typeof(T)) && Load(assetPath, typeof(T)) is T asset)
                    {
                        found.Add(asset);
                    }
                }
            }
            return found.ToArray();
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/').Trim('/');
        }

        private static Object Fit(Object obj, Type type)
        {
            if (obj == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(obj))
            {
                return obj;
            }
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        private static bool FileFits(string file, Type type)
        {
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                return true;
            }
            return typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
        }

        private static string FindFile(string path)
        {
            string directory = Path.GetDirectoryName(Path.Combine(Root, path));
            string fileName = Path.GetFileName(path);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            string json = Path.Combine(directory, fileName + ".json");
            if (File.Exists(json))
            {
                return json;
            }
            foreach (string file in Directory.GetFiles(directory, fileName + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == fileName)
                {
                    return file;
                }
            }
            return null;
        }

        private static Object Make(string path, Type type)
        {
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            // An asset asked for by an abstract type (a node in a graph) names its own type in a root "$type".
            if (file != null && type.IsAbstract && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file))["$type"] is Newtonsoft.Json.Linq.JToken stated)
            {
                type = Type.GetType((string)stated, false) ?? type;
            }
            // Unity gives a texture or sound for such files, but here any file found, asked as
            // Object or TextAsset, becomes a TextAsset of its raw bytes.
            if (file != null && (type == typeof(TextAsset) || type == typeof(Object)))
            {
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            // Unity builds ScriptableObjects from .asset files, and a .json there would load as a
            // TextAsset. Here only a .json file fills one.
            if (file != null && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
                asset.name = name;
                if (!loaded.TryGetValue(path, out List<Object> list))
                {
                    loaded[path] = list = new List<Object>();
                }
                list.Add(asset);
                JsonConvert.PopulateObject(File.ReadAllText(file), asset, JsonSettings);
                list.Remove(asset);
                EngineLoop.Call(asset, "Awake");
                EngineLoop.Call(asset, "OnEnable");
                return asset;
            }
            // Unity returns null for a missing asset. Here an art type always gets a blank object
            // named after the path's last part, even when a file exists.
            if (IsArt(type))
            {
                Object placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = name;
                return placeholder;
            }
            return null;
        }

        // Art and media types: engine objects that are neither scene objects, data objects nor text.
        private static bool IsArt(Type type)
        {
            return type != typeof(Object) && !type.IsAbstract && type.Assembly == typeof(Object).Assembly
                && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>
        /// Not in Unity: this is a host hook. It forgets registered and cached objects, so later
        /// loads make new ones.
        /// </summary>
        internal static void Reset()
        {
            registered.Clear();
            loaded.Clear();
        }

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Converters = { new ObjectReferenceConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.Auto
        };

        // Keeps the fields the engine would serialize: public ones and those marked [SerializeField] (not
        // properties, readonly or [NonSerialized] fields). The save-file serializer uses it too.
        internal class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                        if (serialized && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && names.Add(field.Name))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        // An engine object in the JSON is written as its Resources path.
        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String)
                {
                    return Load((string)reader.Value, objectType);
                }
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(value is Object obj && obj != null ? obj.name : null);
            }
        }
    }
}
