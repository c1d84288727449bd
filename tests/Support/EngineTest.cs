using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine stand-in and its own data folder (save file, PlayerPrefs),
/// a new save, and a check that no engine callback threw.
/// </summary>
public abstract class EngineTest : IDisposable
{
    private readonly string dataRoot;

    protected EngineTest()
    {
        dataRoot = Path.Combine(Path.GetTempPath(), "cardgame-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataRoot);
        EngineHost.Reset();
        DropStatics();
        Time.timeScale = 1f;
        SaveManager.savingDisabled = false;
        SaveManager.CreateNewSaveFile();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        DropStatics();
        try
        {
            Directory.Delete(dataRoot, true);
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// Drops what the program keeps in statics across scenes (options, translations, loaded data,
    /// cached resources, the achievement handler, the corrupted-save flag), as a fresh start would.
    /// </summary>
    private static void DropStatics()
    {
        SetStatic(typeof(GameOptions), "optionsData", null);
        Localization.Translations.Clear();
        SetStatic(typeof(SaveManager), "loadedCorruptedSaveScene", false);
        SetStatic(typeof(DiskCardGame.AchievementManager), "platformHandler", null);
        SetStatic(typeof(DiskCardGame.ScriptableObjectLoader<DiskCardGame.CardInfo>), "allData", null);
        SetStatic(typeof(DiskCardGame.ScriptableObjectLoader<DiskCardGame.AbilityInfo>), "allData", null);
        SetStatic(typeof(DiskCardGame.ConceptProgressionTree), "tree", null);
        ((IDictionary)FindField(typeof(ResourceBank), "cache").GetValue(null)).Clear();
    }

    /// <summary>
    /// Fails the test if an Awake, Update or coroutine threw since the engine was reset.
    /// </summary>
    protected static void AssertNoEngineErrors()
    {
        Assert.True(EngineHost.Errors.Count == 0, EngineHost.Errors.Count == 0 ? "" : EngineHost.Errors[0].ToString());
    }

    /// <summary>
    /// A new object with one component, its fields set by the caller before Awake runs, as a
    /// scene would hold it.
    /// </summary>
    protected static T Make<T>(string name = null, Action<T> setup = null) where T : Component
    {
        T component = null;
        EngineHost.Build(() =>
        {
            GameObject obj = new GameObject(name ?? typeof(T).Name);
            component = obj.AddComponent<T>();
            setup?.Invoke(component);
        });
        return component;
    }

    /// <summary>
    /// Sets a field (serialized or private, on the type or a base type) as the scene would.
    /// </summary>
    protected static void Set(object target, string field, object value)
    {
        FindField(target.GetType(), field).SetValue(target, value);
    }

    protected static TValue Get<TValue>(object target, string field)
    {
        return (TValue)FindField(target.GetType(), field).GetValue(target);
    }

    protected static void SetStatic(Type type, string field, object value)
    {
        FindField(type, field).SetValue(null, value);
    }

    private static FieldInfo FindField(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }
}
