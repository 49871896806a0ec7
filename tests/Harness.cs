using System;
using System.IO;
using System.Reflection;
using IAPC.Android.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does and drives it by clicks, presses and frames.
/// </summary>
static class Harness
{
    static readonly string Prefs = Path.Combine(Path.GetTempPath(), "racing-game-tests", "PlayerPrefs.txt");

    /// <summary>
    /// Starts at build index 0 and runs the splash, into the main menu by default; settings start empty unless kept.
    /// </summary>
    public static void Boot(bool keepPrefs = false, float splash = 1.5f)
    {
        Host.Reset();
        IAPCrossStore.Clear();
        if (!keepPrefs && File.Exists(Prefs)) File.Delete(Prefs);
        Host.PrefsFile = Prefs;
        Scenes.Register();
        Host.Start();
        Host.Run(splash);
    }

    public static void Click(string name)
    {
        Assert.True(Host.Click(name), "no active " + name);
        Host.Run(0.1f);
    }

    public static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    public static T Get<T>(string name) where T : Component
    {
        GameObject gameObject = Host.Find(name);
        return gameObject == null ? null : gameObject.GetComponent<T>();
    }

    /// <summary>
    /// Through the menus into a loaded race: the first car, the mode's button, the map after nextMaps clicks.
    /// </summary>
    public static CRaceManager Race(string modeButton, int nextMaps = 0)
    {
        Boot();
        Click("NewGameButton");
        Click("NextSelectModeButton");
        Click(modeButton);
        Click("NextSelectMapButton");
        for (int i = 0; i < nextMaps; ++i) Click("NextMapButton");
        Click("AlreadyPlayButton");
        Host.Run(5.0f);
        Assert.True(CRaceManager.Instance.LoadingComplete);
        return CRaceManager.Instance;
    }

    /// <summary>
    /// The racers best first.
    /// </summary>
    public static SAICSmartAICar[] Racers()
    {
        CRaceManager race = CRaceManager.Instance;
        SAICSmartAICar[] racers = new SAICSmartAICar[race.GetMaxRacer()];
        for (int i = 0; i < racers.Length; ++i)
        {
            bool isPlayer = false;
            racers[i] = race.GetTransformByRank(i, ref isPlayer).GetComponent<SAICSmartAICar>();
        }
        return racers;
    }

    public static T Field<T>(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null) return (T)field.GetValue(target);
        }
        throw new MissingFieldException(name);
    }

    /// <summary>
    /// What the game prints while the action runs.
    /// </summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
