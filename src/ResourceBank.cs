using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets from Resources and keeps each one, so a path is loaded only once per type.
/// Missing assets are not cached, so they are looked up again on the next call.
/// </summary>
public static class ResourceBank
{
    public static T Get<T>(string path) where T : UnityEngine.Object
    {
        Tuple<Type, string> key = new Tuple<Type, string>(typeof(T), path);
        if (ResourceBank.cache.TryGetValue(key, out UnityEngine.Object cached) && cached != null)
        {
            return (T)cached;
        }
        T asset = Resources.Load<T>(path);
        if (asset != null)
        {
            ResourceBank.cache[key] = asset;
        }
        return asset;
    }

    private static readonly Dictionary<Tuple<Type, string>, UnityEngine.Object> cache = new Dictionary<Tuple<Type, string>, UnityEngine.Object>();
}
