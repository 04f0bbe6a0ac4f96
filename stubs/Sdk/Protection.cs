// Stand-in for the anti-cheat "Protection" plug-in: ProtectedInt holds its value plainly, and
// ProtectedPlayerPrefs stores typed values through PlayerPrefs under the same keys, so
// PlayerPrefs.DeleteAll clears them too.
using System;
using UnityEngine;

namespace Protection
{
    [Serializable]
    public struct ProtectedInt
    {
        public int value;

        public static implicit operator int(ProtectedInt v)
        {
            return v.value;
        }

        public static implicit operator ProtectedInt(int v)
        {
            return new ProtectedInt { value = v };
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public static class ProtectedPlayerPrefs
    {
        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        /// <summary>PlayerPrefs has no 64-bit integers, so a long is kept as its text.</summary>
        public static long GetLong(string key, long defaultValue)
        {
            long value;
            return long.TryParse(PlayerPrefs.GetString(key, ""), out value) ? value : defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            PlayerPrefs.SetString(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
