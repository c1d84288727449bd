// Part of the engine stand-in (no UnityEngine counterpart): the copying behind Object.Instantiate. A GameObject is
// cloned with its children and components; serialized fields are copied (lists, arrays and serializable classes
// as new copies), and references to objects inside the cloned hierarchy point at their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform),
            typeof(GameObject), typeof(ScriptableObject)
        };

        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            return Clone(original, root =>
            {
                Transform source = SourceRoot(original).transform;
                if (parent == null || worldPositionStays)
                {
                    Vector3 position = source.position;
                    Quaternion rotation = source.rotation;
                    root.SetParentRaw(parent);
                    root.position = position;
                    root.rotation = rotation;
                }
                else
                {
                    root.SetParentRaw(parent);
                }
            });
        }

        internal static Object Clone(Object original, Transform parent, Vector3 position, Quaternion rotation)
        {
            return Clone(original, root =>
            {
                root.SetParentRaw(parent);
                root.position = position;
                root.rotation = rotation;
            });
        }

        private static GameObject SourceRoot(Object original)
        {
            return original as GameObject ?? (original as Component)?.gameObject;
        }

        private static Object Clone(Object original, Action<Transform> place)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = SourceRoot(original);
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                EngineLoop.Call(copy, "Awake");
                EngineLoop.Call(copy, "OnEnable");
                return copy;
            }
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            place(root.transform);
            EngineLoop.RefreshHierarchy(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.SetActiveRaw(source.activeSelf);
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            Transform transform = source.transform.GetType() == typeof(Transform)
                ? go.transform
                : go.ReplaceTransformRaw((Transform)Activator.CreateInstance(source.transform.GetType(), true));
            transform.localPosition = source.transform.localPosition;
            transform.localRotation = source.transform.localRotation;
            transform.localScale = source.transform.localScale;
            map[source.transform] = transform;
            foreach (Component original in source.components.ToArray())
            {
                if (original is Transform || original.isDestroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(original.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                EngineLoop.Track(copy);
                if (original is Behaviour behaviour)
                {
                    ((Behaviour)copy).SetEnabledRaw(behaviour.enabled);
                }
                map[original] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentRaw(transform);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    if (engineType || IsSerialized(field))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), map, 0));
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            // Structs are returned as they are, so an Object reference held inside a struct still
            // points into the original hierarchy. Unity instead remaps references inside
            // serializable structs to the clones.
            if (value is Object || type.IsValueType || value is string || value is Delegate || value is Type)
            {
                return map.TryGetValue(value, out object mapped) ? mapped : value;
            }
            // An instance reached twice maps to one copy, so shared references and cycles carry
            // over into the clone. Unity, without SerializeReference, copies a plain serializable
            // object separately for each field that holds it.
            if (map.TryGetValue(value, out object copied))
            {
                return copied;
            }
            if (depth > 10)
            {
                return value;
            }
            if (value is Array array)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return arrayCopy;
            }
            if (value is IList list && type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IList listCopy = (IList)Activator.CreateInstance(type);
                map[value] = listCopy;
                foreach (object item in list)
                {
                    listCopy.Add(CopyValue(item, map, depth + 1));
                }
                return listCopy;
            }
            // Dictionaries are copied entry by entry here, unlike Unity, whose serializer skips
            // Dictionary fields, so a Unity clone does not get the original's entries.
            if (value is IDictionary dictionary && type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary dictionaryCopy = (IDictionary)Activator.CreateInstance(type);
                map[value] = dictionaryCopy;
                foreach (DictionaryEntry entry in dictionary)
                {
                    dictionaryCopy[CopyValue(entry.Key, map, depth + 1)] = CopyValue(entry.Value, map, depth + 1);
                }
                return dictionaryCopy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly)
            {
                object copy = memberwiseClone.Invoke(value, null);
                map[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(Declared))
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            // Any other class is handed back as it is, so the clone's field shares the original's
            // object. Unity does not copy a field whose class lacks the Serializable attribute.
            return value;
        }
    }
}
