/*
 * Fills a component's empty serialized fields by reflection so that objects built in code look
 * like scene objects. Wire walks the class chain down to MonoBehaviour and skips fields Unity
 * would not serialize. It fills sprite lists and arrays with ten named blank sprites, sprite
 * renderer arrays with three child renderers, and null lists, arrays, strings and serializable
 * classes with empty instances. Null Unity object references get new children from Make. Make
 * wires each child component it adds with the depth reduced by one, which bounds the nesting, and
 * Child is the public way to request one such child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Tests.Pixel
{
    /// <summary>
    /// Does what a scene's serialized references do for the pixel objects: every serialized
    /// reference left empty gets a child object of its own (a GameObject, Transform, renderer,
    /// collider, or a project component that is not a singleton), and sprites get blank art.
    /// Call inside EngineHost.Build so Awake sees the references.
    /// </summary>
    public static class SceneWiring
    {
        public static T Wire<T>(T component, int depth = 4) where T : Component
        {
            // Each base type is visited in turn because DeclaredOnly returns only the fields a
            // type itself declares; stopping at MonoBehaviour leaves Unity's own fields alone.
            for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // This follows Unity's serialization rule: a non-public field is filled only
                    // if it is marked SerializeField.
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    object value = field.GetValue(component);
                    // A list or array that is already non-empty is kept, so references the test
                    // set before wiring take precedence.
                    if (field.FieldType == typeof(List<Sprite>) && (value == null || ((List<Sprite>)value).Count == 0))
                    {
                        List<Sprite> sprites = new List<Sprite>();
                        field.SetValue(component, sprites);
                        // The sprites are named with the field name plus an index; for example, a
                        // field called frames gets frames0 through frames9.
                        for (int i = 0; i < 10; i++)
                        {
                            sprites.Add(new Sprite { name = field.Name + i });
                        }
                        continue;
                    }
                    if (field.FieldType == typeof(Sprite[]) && (value == null || ((Sprite[])value).Length == 0))
                    {
                        Sprite[] array = new Sprite[10];
                        for (int i = 0; i < array.Length; i++)
                        {
                            array[i] = new Sprite { name = field.Name + i };
                        }
                        field.SetValue(component, array);
                        continue;
                    }
                    if (field.FieldType == typeof(SpriteRenderer[]) && (value == null || ((SpriteRenderer[])value).Length == 0))
                    {
                        // The three renderers each sit on their own child object, named with the
                        // field name plus an index.
                        SpriteRenderer[] renderers = new SpriteRenderer[3];
                        for (int i = 0; i < renderers.Length; i++)
                        {
                            renderers[i] = Child<SpriteRenderer>(component, field.Name + i);
                        }
                        field.SetValue(component, renderers);
                        continue;
                    }
                    // Null lists of any other element type become empty lists, unlike sprite
                    // lists, which also get content.
                    if (value == null && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                        continue;
                    }
                    if (value == null && field.FieldType.IsArray)
                    {
                        field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                        continue;
                    }
                    // Serialized events and other serializable classes are never null in a scene.
                    if (value == null && (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(field.FieldType) || (field.FieldType.IsSerializable && field.FieldType.IsClass))
                        && !field.FieldType.IsAbstract && field.FieldType != typeof(string) && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        // This needs a public parameterless constructor. Abstract types and
                        // strings are excluded here; strings are handled next.
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                        continue;
                    }
                    if (value == null && field.FieldType == typeof(string))
                    {
                        // A null string becomes empty, so code reading it gets an empty string
                        // rather than null.
                        field.SetValue(component, "");
                        continue;
                    }
                    // By this point non-Unity types are done, and a Unity reference that is
                    // already set is left as it is; the comparison uses Unity's null check.
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || (value as UnityEngine.Object) != null)
                    {
                        continue;
                    }
                    // A reference to a component of the same family (a slot's opposing slot) links
                    // peers, not a child of its own.
                    if (field.FieldType.IsAssignableFrom(component.GetType()) || component.GetType().IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    // A null result leaves the field empty. This happens for non-component types,
                    // abstract types, singletons, or when the depth has run out.
                    UnityEngine.Object made = Make(component.transform, field.Name, field.FieldType, depth);
                    if (made != null)
                    {
                        field.SetValue(component, made);
                    }
                }
            }
            return component;
        }

        /// <summary>
        /// A child holding one component of the given type, wired in turn.
        /// </summary>
        public static T Child<T>(Component parent, string name, int depth = 4) where T : Component
        {
            return (T)Make(parent.transform, name, typeof(T), depth);
        }

        private static UnityEngine.Object Make(Transform parent, string name, Type type, int depth)
        {
            // Sprites are created without any GameObject, so they need no parent.
            if (type == typeof(Sprite))
            {
                return new Sprite { name = name };
            }
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                GameObject obj = new GameObject(name);
                // Passing false keeps the child's local transform, so it sits at the parent's
                // origin.
                obj.transform.SetParent(parent, false);
                return type == typeof(GameObject) ? obj : obj.transform;
            }
            // Singleton component types are never created here, and once the depth reaches 0 no
            // further components are made.
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || IsSingleton(type) || depth <= 0)
            {
                return null;
            }
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            // Interactables get a SpriteRenderer and a BoxCollider2D on the same object, added
            // before the interactable itself.
            if (typeof(DiskCardGame.InteractableBase).IsAssignableFrom(type))
            {
                child.AddComponent<SpriteRenderer>();
                child.AddComponent<BoxCollider2D>();
            }
            if (type == typeof(GBC.PixelText))
            {
                // Pixel text is drawn by a UI canvas of its own.
                child.AddComponent<Canvas>();
            }
            Component added = child.AddComponent(type);
            // The recursion depth drops by one per level. With the default of 4, components are
            // made up to four levels below the first wired one, while GameObject, Transform and
            // Sprite fields are still filled at depth 0.
            Wire(added, depth - 1);
            return added;
        }

        private static bool IsSingleton(Type type)
        {
            // Every base type is checked, so a class deriving indirectly from Singleton<> also
            // counts.
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
