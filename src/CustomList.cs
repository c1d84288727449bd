using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List helpers, also usable as extension methods.
/// </summary>
public static class CustomList
{
    /// <summary>
    /// A shuffled copy of the list (Fisher-Yates with UnityEngine.Random); the list itself is left
    /// as it is.
    /// </summary>
    public static List<T> Randomize<T>(this List<T> list)
    {
        List<T> shuffled = new List<T>(list);
        for (int i = shuffled.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = temp;
        }
        return shuffled;
    }
}
