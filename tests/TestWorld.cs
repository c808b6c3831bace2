using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the managers are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A clean world for each test, frames, the logs, and scene objects made by the names the game
/// looks them up by.
/// </summary>
public static class TestWorld
{
    private static readonly string mPersistentDataPath = Path.Combine(Path.GetTempPath(), "quiz-tests-" + Environment.ProcessId);

    private static StringWriter mLog = new StringWriter();
    private static StringWriter mErrorLog = new StringWriter();

    /// <summary>
    /// No objects, managers, accounts, saved settings or logs; the player platform.
    /// </summary>
    public static void Reset()
    {
        Restart();
        PlayFab.PlayFabService.Reset();
        if (Directory.Exists(mPersistentDataPath))
        {
            Directory.Delete(mPersistentDataPath, true);
        }
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mPersistentDataPath);
        Environment.SetEnvironmentVariable("UNITY_EDITOR", null);
        Environment.SetEnvironmentVariable("PLAYFAB_CONTINENT", null);
        mLog = new StringWriter();
        mErrorLog = new StringWriter();
        Console.SetOut(mLog);
        Console.SetError(mErrorLog);
    }

    /// <summary>
    /// A new run of the game: no objects or managers, but what was saved stays.
    /// </summary>
    public static void Restart()
    {
        Host.Reset();
        Host.SetSceneLoadedCallback(null);
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            Type baseType = type.BaseType;
            if (baseType != null && baseType.IsGenericType && baseType.GetGenericArguments()[0] == type)
            {
                baseType.GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }
    }

    /// <summary>
    /// A clean world with every manager, made the way a scene without the loading screen makes
    /// them: GameManager creates them all when it wakes.
    /// </summary>
    public static void ResetWithManagers()
    {
        Reset();
        SingletonMonoBehaviour<GameManager>.CreateInstance();
    }

    public static string GetLog() { return mLog.ToString(); }

    public static string GetErrorLog() { return mErrorLog.ToString(); }

    public static void RunFrames(int numberOfFrames)
    {
        for (int i = 0; i < numberOfFrames; i++)
        {
            Host.RunFrame();
        }
    }

    public static void RunSeconds(float seconds)
    {
        RunFrames((int)Math.Ceiling(seconds * 60.0f));
    }

    public static GameObject Make(string name, GameObject parent = null)
    {
        GameObject gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent.transform);
        }
        return gameObject;
    }

    public static T Make<T>(string name, GameObject parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// An object holding a Text child, as labels and buttons hold theirs.
    /// </summary>
    public static T MakeWithText<T>(string name, GameObject parent = null) where T : Component
    {
        T component = Make<T>(name, parent);
        Make<Text>(name + "Text", component.gameObject);
        return component;
    }

    /// <summary>
    /// A Button with its ButtonControl and label, as the scenes hold them.
    /// </summary>
    public static Button MakeButton(string name, GameObject parent = null)
    {
        Button button = MakeWithText<Button>(name, parent);
        button.gameObject.AddComponent<ButtonControl>();
        return button;
    }
}
