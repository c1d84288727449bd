// Part of the engine stand-in (no UnityEngine counterpart): the object registry and the frame loop that calls the
// scripts' messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps live GameObjects and MonoBehaviours in the order they were registered and sends each
    /// frame message by reflection to the behaviours in that order. Unity instead follows its
    /// Script Execution Order settings and promises no order among scripts left out of them.
    /// </summary>
    internal static class EngineLoop
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly HashSet<Object> destroying = new HashSet<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Exception> errors = new List<Exception>();

        private static int deferDepth;

        internal static bool InFrame { get; private set; }

        internal static bool BeforeEndOfFrame { get; private set; }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static GameObject[] LiveObjects()
        {
            return objects.ToArray();
        }

        internal static void Track(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                behaviours.Add(mb);
            }
        }

        internal static void OnComponentAdded(Component component)
        {
            Track(component);
            RefreshComponent(component);
        }

        internal static IEnumerable<T> FindActive<T>() where T : Object
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    yield return self;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T found && !c.isDestroyed)
                    {
                        yield return found;
                    }
                }
            }
        }

        // Message lookup: the most-derived declaration of a parameterless instance method of that name.
        private static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo method))
            {
                return method;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                method = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    break;
                }
            }
            messages[(type, name)] = method;
            return method;
        }

        internal static void Call(Object target, string message)
        {
            if (!(target is MonoBehaviour) && !(target is ScriptableObject))
            {
                return;
            }
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return;
            }
            // Here any message whose method returns an IEnumerator is started as a coroutine.
            // Unity does this for Start but rejects Update as a coroutine with a script error.
            if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.isDestroyed)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Debug.LogException(e);
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its GameObject and enabled flag.
        internal static void RefreshComponent(Component c)
        {
            if (deferDepth > 0 || c.isDestroyed || c.gameObject == null || destroying.Contains(c))
            {
                return;
            }
            if (!c.awoken && c.gameObject.activeInHierarchy)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            bool wanted = !c.isDestroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
            if (wanted && !c.enabledCalled)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
            }
            else if (!wanted && c.enabledCalled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (go.isDestroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                RefreshComponent(c);
            }
            if (!go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        internal static void Build(Action build)
        {
            deferDepth++;
            try
            {
                build();
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth == 0)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.parent == null)
                    {
                        RefreshHierarchy(go);
                    }
                }
            }
        }

        internal static void MakeAsset(GameObject go)
        {
            go.transform.SetParentRaw(null);
            go.isAsset = true;
            go.dontDestroyOnLoad = false;
            Silence(go);
        }

        // Drops the enabled state of a hierarchy taken out of the scene, without messages.
        private static void Silence(GameObject go)
        {
            foreach (Component c in go.components)
            {
                c.enabledCalled = false;
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Silence(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                pendingDestroy.Add(obj);
            }
            else
            {
                delayedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.preciseTime + delay));
            }
        }

        internal static void FlushDestroys()
        {
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
            {
                if (delayedDestroy[i].Value <= Time.preciseTime + 1E-06)
                {
                    pendingDestroy.Add(delayedDestroy[i].Key);
                    delayedDestroy.RemoveAt(i);
                }
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed || !destroying.Add(obj))
            {
                return;
            }
            try
            {
                switch (obj)
                {
                    case GameObject go:
                        DestroyGameObject(go);
                        break;
                    // Destroying a Transform is ignored silently in this stub, while Unity logs an
                    // error that the Transform component cannot be destroyed.
                    case Transform _:
                        break;
                    case Component c:
                        DestroyComponent(c);
                        break;
                    case ScriptableObject so:
                        Call(so, "OnDisable");
                        Call(so, "OnDestroy");
                        so.isDestroyed = true;
                        break;
                    default:
                        obj.isDestroyed = true;
                        break;
                }
            }
            finally
            {
                destroying.Remove(obj);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            DisableTree(go);
            DestroyCallbacks(go);
            go.transform.parent?.children.Remove(go.transform);
            MarkDestroyed(go);
        }

        private static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.enabledCalled)
                {
                    c.enabledCalled = false;
                    Call(c, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DisableTree(child.gameObject);
            }
        }

        private static void DestroyCallbacks(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken)
                {
                    c.awoken = false;
                    Call(c, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyCallbacks(child.gameObject);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                c.isDestroyed = true;
                if (c is MonoBehaviour mb)
                {
                    behaviours.Remove(mb);
                }
            }
            go.isDestroyed = true;
            objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                behaviours.Remove(mb);
            }
            if (c.awoken)
            {
                c.awoken = false;
                Call(c, "OnDestroy");
            }
            c.isDestroyed = true;
            c.gameObject?.components.Remove(c);
        }

        // The root objects that a scene load drops.
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.isDestroyed && go.transform.parent == null && !go.dontDestroyOnLoad && !go.isAsset)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void RunFrame()
        {
            InFrame = true;
            BeforeEndOfFrame = true;
            try
            {
                Time.BeginFrame();
                Input.BeginFrame();
                RunStarts();
                // FixedUpdate runs exactly once per frame here, whatever the frame time. Unity
                // runs it zero or more times a frame to keep pace with its fixed timestep.
                Send("FixedUpdate");
                Physics2D.MoveBodies(Time.deltaTime);
                Coroutines.Resume(Coroutines.Wait.FixedUpdate);
                RunStarts();
                Send("Update");
                Coroutines.Resume(Coroutines.Wait.NextFrame);
                Send("LateUpdate");
                BeforeEndOfFrame = false;
                Coroutines.Resume(Coroutines.Wait.EndOfFrame);
                FlushDestroys();
                SceneManagement.SceneManager.EndOfFrame();
                FlushDestroys();
            }
            finally
            {
                InFrame = false;
                BeforeEndOfFrame = false;
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.enabledCalled && !mb.isDestroyed)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.enabledCalled && !mb.isDestroyed)
                {
                    Call(mb, message);
                }
            }
        }

        internal static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.enabledCalled && !mb.isDestroyed)
                {
                    Call(mb, message);
                }
            }
        }

        internal static void Reset()
        {
            Coroutines.Clear();
            pendingDestroy.Clear();
            delayedDestroy.Clear();
            deferDepth = 0;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.isDestroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            // What the teardown's OnDisable/OnDestroy made (a singleton reached again) goes too, components included.
            foreach (GameObject go in objects.ToArray())
            {
                MarkDestroyed(go);
            }
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            Coroutines.Clear();
            errors.Clear();
        }
    }
}
