// Stand-in for CodeStage AntiCheat's ObscuredPrefs: keeps its values in PlayerPrefs under the same keys, unencrypted.
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }

        public static string GetString(string key) { return PlayerPrefs.GetString(key); }
        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }

        // PlayerPrefs holds no long, so a long is kept as its decimal text.
        public static long GetLong(string key, long defaultValue = 0L)
        {
            string text = PlayerPrefs.GetString(key, string.Empty);
            return text.Length == 0 ? defaultValue : long.Parse(text, CultureInfo.InvariantCulture);
        }

        public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

        // A byte array is kept as Base64 text; a missing key gives an empty array.
        public static byte[] GetByteArray(string key) { return Convert.FromBase64String(PlayerPrefs.GetString(key, string.Empty)); }
        public static void SetByteArray(string key, byte[] value) { PlayerPrefs.SetString(key, Convert.ToBase64String(value)); }

        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
        public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
