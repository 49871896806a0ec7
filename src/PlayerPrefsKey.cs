/*
 * Holds the string keys under which settings are stored in PlayerPrefs.
 */
using UnityEngine;

internal static class PlayerPrefsKey
{
    public struct KeyTags
    {
        public static string volume = "volume";
        public static string currentLevel = "currentLevel";
        public static string level = "level";
    }
}
