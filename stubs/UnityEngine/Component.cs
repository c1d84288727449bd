// Stand-in for UnityEngine.Component: a part of a GameObject; its lookups go through its GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        // Frame-loop bookkeeping (see EngineLoop).
        internal bool awoken;
        internal bool enabledCalled;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject?.transform;

        internal override string GetName()
        {
            return gameObject != null ? gameObject.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (gameObject != null)
            {
                gameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInParent<T>(includeInactive);
        }
    }
}
