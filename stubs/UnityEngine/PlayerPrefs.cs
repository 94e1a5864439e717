// Stand-in for Unity's UnityEngine.PlayerPrefs: one JSON file in the persistent data folder (engine not available here).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;
        private static string loadedFrom;
        private static readonly object gate = new object();

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Store Data
        {
            get
            {
                var path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    loadedFrom = path;
                }
                return store;
            }
        }

        private static void Remove(string key) { var d = Data; d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); }

        /// <summary>
        /// Each Set, like DeleteKey, writes the whole JSON file at once in this stub. Unity instead
        /// keeps changes in memory and writes them on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { lock (gate) { Remove(key); Data.ints[key] = value; Write(); } }
        public static void SetFloat(string key, float value) { lock (gate) { Remove(key); Data.floats[key] = value; Write(); } }
        public static void SetString(string key, string value) { lock (gate) { Remove(key); Data.strings[key] = value; Write(); } }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { lock (gate) { return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; } }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { lock (gate) { return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; } }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { lock (gate) { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; } }

        public static bool HasKey(string key)
        {
            lock (gate) { var d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
        }

        public static void DeleteKey(string key) { lock (gate) { Remove(key); Write(); } }
        public static void DeleteAll() { lock (gate) { store = new Store(); loadedFrom = FilePath; Write(); } }
        public static void Save() { lock (gate) { Write(); } }

        private static void Write() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented)); }
    }
}
