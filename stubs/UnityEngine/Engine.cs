// Part of the stand-in for the Unity engine: Time, Resources, PlayerPrefs, Debug, Gizmos, Screen, Application, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

// One fixed step of 0.02 s per frame; game time advances 0.02 * timeScale a frame.
public static class Time
{
    public static float time => (float)Runtime.time;
    public static float deltaTime => Runtime.deltaTime;
    /// <summary>
    /// Fixed at 0.02 with no setter, whereas Unity lets the fixed timestep be changed.
    /// </summary>
    public static float fixedDeltaTime => 0.02f;
    public static float timeScale { get => Runtime.timeScale; set => Runtime.timeScale = Math.Max(0f, value); }
    public static int frameCount => Runtime.frameCount;
}

public static class Resources
{
    // The registered asset of that path (the prefab for a prefab path), or null.
    public static T Load<T>(string path) where T : Object
    {
        Runtime.Entry e = Runtime.FindEntry(path);
        if (e == null) return null;
        if (e.recipe == null) return e.asset as T;
        GameObject prefab = Runtime.Prefab(e);
        return prefab as T ?? prefab.GetComponent(typeof(T)) as T;
    }

    // The registered assets of type T directly in that folder, in registration order.
    public static T[] LoadAll<T>(string path) where T : Object
    {
        string folder = path.TrimEnd('/');
        return Runtime.entries.ToArray()
            .Where(e => e.path.LastIndexOf('/') is int i && (i < 0 ? "" : e.path.Substring(0, i)) == folder)
            .Select(e => e.recipe != null ? Runtime.Prefab(e) : e.asset).OfType<T>().ToArray();
    }
}

// Kept in a text file, one key a line: key TAB type (i or s) TAB value, key and value %-escaped.
public static class PlayerPrefs
{
    internal static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "RacingGame", "PlayerPrefs.txt");
    static Dictionary<string, string> s_Values; // key -> type letter + value

    internal static void Unload() => s_Values = null;

    static Dictionary<string, string> Values
    {
        get
        {
            if (s_Values != null) return s_Values;
            s_Values = new Dictionary<string, string>();
            foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                if (line.Split('\t') is string[] p && p.Length == 3 && p[1].Length == 1)
                    s_Values[Uri.UnescapeDataString(p[0])] = p[1] + Uri.UnescapeDataString(p[2]);
            return s_Values;
        }
    }

    public static int GetInt(string key, int defaultValue = 0) =>
        Values.TryGetValue(key, out string v) && v[0] == 'i' && int.TryParse(v.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
    public static string GetString(string key, string defaultValue = "") =>
        Values.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : defaultValue;
    public static void SetInt(string key, int value) => Set(key, "i" + value.ToString(CultureInfo.InvariantCulture));
    public static void SetString(string key, string value) => Set(key, "s" + value);
    public static bool HasKey(string key) => Values.ContainsKey(key);
    public static void DeleteAll() { Values.Clear(); Save(); }
    /// <summary>
    /// Each SetInt, SetString and DeleteAll rewrites the whole file at once. Unity instead keeps
    /// changes in memory until Save or a normal quit.
    /// </summary>
    static void Set(string key, string typedValue) { Values[key] = typedValue; Save(); }

    public static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
        File.WriteAllLines(file, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + kv.Value[0] + "\t" + Uri.EscapeDataString(kv.Value.Substring(1))));
    }
}

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
    // Drawing is the renderer's: nothing is drawn.
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
}

// Editor drawing: nothing is drawn.
public static class Gizmos
{
    public static Color color { get; set; } = Color.white;
    public static void DrawLine(Vector3 from, Vector3 to) { }
    public static void DrawSphere(Vector3 center, float radius) { }
    public static void DrawWireSphere(Vector3 center, float radius) { }
}

public static class Screen
{
    public static int width { get; private set; } = 1280;
    public static int height { get; private set; } = 720;
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    internal static void Reset() { SetResolution(1280, 720, false); sleepTimeout = SleepTimeout.SystemSetting; }
}

public static class SleepTimeout
{
    public const int NeverSleep = -1;
    public const int SystemSetting = -2;
}

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public enum RuntimePlatform { OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

public static class Application
{
    /// <summary>
    /// Settable here, whereas Unity's internetReachability is read-only.
    /// </summary>
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    /// <summary>
    /// Only prints the URL, whereas Unity asks the system to open it.
    /// </summary>
    public static void OpenURL(string url) => Console.Out.WriteLine("Open URL: " + url);
    /// <summary>
    /// Only sets a flag on Host, whereas Unity's Quit ends the running player.
    /// </summary>
    public static void Quit() => Host.QuitRequested = true;
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public abstract class PropertyAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public class HeaderAttribute : PropertyAttribute
{
    public readonly string header;
    public HeaderAttribute(string header) { this.header = header; }
}

public sealed class RangeAttribute : PropertyAttribute
{
    public readonly float min, max;
    public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
}

// AddComponent of a class marked with it adds the required components first when missing.
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    internal readonly Type[] types;
    public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
}

public struct Particle { }
