/*
 * Reads any nonzero stored int as true and a missing key as the given default; Save passes
 * straight to PlayerPrefs.Save, which writes the values to storage.
 */
using UnityEngine;

namespace Jigsaw
{
    // Keeps flags in PlayerPrefs as 1 or 0
    public static class StorageHelper
    {
        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
