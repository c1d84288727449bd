using System;
using System.Collections;
using System.IO;
using System.Reflection;
using DiskCardGame;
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
    /// cached resources, the achievement handler, the corrupted-save flag, flags, counters and
    /// key-repeat state), as a fresh start would. Engine objects held in statics die with the engine.
    /// </summary>
    private static void DropStatics()
    {
        SetStatic(typeof(GameOptions), "optionsData", null);
        Localization.Translations.Clear();
        SetStatic(typeof(SaveManager), "loadedCorruptedSaveScene", false);
        SetStatic(typeof(SaveManager), "lastSaveTime", 0f);
        SetStatic(typeof(AchievementManager), "platformHandler", null);
        foreach (Type data in new[] { typeof(CardInfo), typeof(AbilityInfo), typeof(BoonData), typeof(ItemData), typeof(ConsumableItemData), typeof(StatIconInfo), typeof(HoloMapWorldData), typeof(CommandLineTextSegment) })
        {
            SetStatic(typeof(ScriptableObjectLoader<>).MakeGenericType(data), "allData", null);
        }
        SetStatic(typeof(ConceptProgressionTree), "tree", null);
        SetStatic(typeof(DialogueDataUtil), "data", null);
        SetStatic(typeof(BuildACardInfo), "validAbilities", null);
        SetStatic(typeof(GameColors), "instance", null);
        SetStatic(typeof(RegionProgression), "instance", null);
        ((IDictionary)FindField(typeof(ResourceBank), "cache").GetValue(null)).Clear();
        ((IList)FindField(typeof(CardRenderCamera), "renderQueue").GetValue(null)).Clear();
        FinaleDeletionWindowManager.instance = null;
        PauseMenu.pausingDisabled = false;
        FrameLoopManager.Instance.SetIterationDisabled(false);
        StartScreenController.startedGame = false;
        StartScreenController.fromCredits = false;
        ScriptDefines.BETA_BUILD = ScriptDefines.BITSUMMIT_DEMO = ScriptDefines.DEBUG_KEYS_ENABLED = ScriptDefines.SPECIAL_TRAILER_BUILD = ScriptDefines.STEAM_DEMO = false;
        SetStatic(typeof(MapGenerator), "idTicker", 0);
        SetStatic(typeof(AlternatingBloodDecal), "nextIndex", 0);
        foreach (string repeat in new[] { "nextRepeatTimes", "repeatFrames", "repeatResults" })
        {
            ((IDictionary)FindField(typeof(InputButtons), repeat).GetValue(null)).Clear();
        }
        foreach (FieldInfo field in typeof(HintsHandler).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            if (field.GetValue(null) is HintsHandler.Hint hint)
            {
                Set(hint, "playDialogueAttempts", 0);
            }
        }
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
