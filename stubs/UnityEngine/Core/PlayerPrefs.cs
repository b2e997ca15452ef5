// Stand-in for UnityEngine.PlayerPrefs: a key-value store kept in PlayerPrefs.json under Application.persistentDataPath, written on every Set and on Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        internal static string s_file;
        static Store s_store;

        static Store Data
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file == s_file) return s_store;
                s_file = file;
                s_store = null;
                try { if (File.Exists(file)) s_store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)); }
                catch (JsonException e) { Debug.LogWarning("PlayerPrefs: unreadable " + file + ": " + e.Message); }
                return s_store = s_store ?? new Store();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
        /// <summary>
        /// In this stub every Set rewrites the whole file at once, while Unity keeps changes in
        /// memory and writes them on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; Save(); }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

        public static void DeleteKey(string key) { if (Remove(key)) Save(); }
        static bool Remove(string key) { return Data.ints.Remove(key) | Data.floats.Remove(key) | Data.strings.Remove(key); }

        public static void Save()
        {
            var data = Data;
            File.WriteAllText(s_file + ".tmp", JsonConvert.SerializeObject(data, Formatting.Indented));
            File.Move(s_file + ".tmp", s_file, true);
        }
    }
}
