// Stand-in for UnityEngine.GameObject: a named, taggable holder of components with a Transform, active or not.
// AddComponent and SetActive run Awake/OnEnable/OnDisable through the stand-in's frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private Transform m_Transform;
        private bool m_ActiveSelf = true;
        private string m_Name;
        internal bool dontDestroyOnLoad;
        // A prefab held by a host or test: outside the scene, so it gets no callbacks and is not found.
        internal bool isAsset;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            m_Name = name;
            m_Transform = new Transform();
            AttachTransform(m_Transform);
            EngineLoop.Register(this);
        }

        internal override string GetName()
        {
            return m_Name;
        }

        internal override void SetName(string value)
        {
            m_Name = value;
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any integer is stored here, while Unity accepts only layers 0 to 31 and logs an error
        /// for others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || isDestroyed)
                {
                    return false;
                }
                Transform parent = m_Transform.parent;
                return parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            EngineLoop.RefreshHierarchy(this);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.isDestroyed)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            CollectOwn(found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            T[] found = GetComponentsInParent<T>();
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    t.gameObject.CollectOwn(found);
                }
            }
            return found.ToArray();
        }

        private void CollectOwn<T>(List<T> found)
        {
            foreach (Component c in components)
            {
                if (c is T match && !c.isDestroyed)
                {
                    found.Add(match);
                }
            }
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectOwn(found);
            foreach (Transform child in m_Transform.children.ToArray())
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            if (component is Transform newTransform)
            {
                ReplaceTransformRaw(newTransform);
                EngineLoop.RefreshHierarchy(this);
                return newTransform;
            }
            component.gameObject = this;
            components.Add(component);
            EngineLoop.OnComponentAdded(component);
            return component;
        }

        private void AttachTransform(Transform t)
        {
            t.gameObject = this;
            components.Insert(0, t);
        }

        // A RectTransform (or other Transform subclass) takes the place of the plain Transform.
        internal Transform ReplaceTransformRaw(Transform newTransform)
        {
            Transform old = m_Transform;
            newTransform.CopyFrom(old);
            components.Remove(old);
            old.isDestroyed = true;
            m_Transform = newTransform;
            AttachTransform(newTransform);
            return newTransform;
        }

        // Sets the flag alone; the caller brings the components in line afterwards.
        internal void SetActiveRaw(bool value)
        {
            m_ActiveSelf = value;
        }

        public static GameObject Find(string name)
        {
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != first)
                {
                    continue;
                }
                if (slash < 0)
                {
                    if (!name.StartsWith("/") || go.transform.parent == null)
                    {
                        return go;
                    }
                    continue;
                }
                Transform found = go.transform.Find(path.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }
    }
}
