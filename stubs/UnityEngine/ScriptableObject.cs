// Stand-in for UnityEngine.ScriptableObject: a data object outside any scene; CreateInstance makes one and calls
// its Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineLoop.Call(instance, "Awake");
            EngineLoop.Call(instance, "OnEnable");
            return instance;
        }
    }
}
