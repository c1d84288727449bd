using UnityEngine;

/// <summary>
/// A behaviour with one instance in the scene. Instance finds that object the first time it is
/// read, and again once the cached one has been destroyed.
/// </summary>
public abstract class Singleton<T> : ManagedBehaviour where T : ManagedBehaviour
{
    public static T Instance
    {
        get
        {
            if (Singleton<T>.instance == null)
            {
                Singleton<T>.FindInstance();
            }
            return Singleton<T>.instance;
        }
    }

    /// <summary>
    /// Caches the object of type T in the scene, or null when there is none.
    /// </summary>
    public static void FindInstance()
    {
        Singleton<T>.instance = Object.FindObjectOfType<T>();
    }

    private static T instance;
}
