// Stand-in for UnityEngine.PlayerPrefs (Unity engine): saved settings, in memory, and written after each
// change to the JSON file named by the GAME_PREFS_FILE setting (memory only when it is unset).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static readonly object s_Lock = new object();
        private static Store s_Store;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("GAME_PREFS_FILE"); }
        }

        private static Store Data
        {
            get
            {
                if (s_Store == null)
                {
                    string path = FilePath;
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        s_Store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
                    }
                    s_Store = s_Store ?? new Store();
                }
                return s_Store;
            }
        }

        private static void Set<T>(Func<Store, Dictionary<string, T>> pick, string key, T value)
        {
            lock (s_Lock)
            {
                Store d = Data;
                d.ints.Remove(key);
                d.floats.Remove(key);
                d.strings.Remove(key);
                pick(d)[key] = value;
                // Each change is written to the file here, as DeleteKey and DeleteAll also do;
                // Unity keeps changes in memory until Save is called or the application quits.
                Save();
            }
        }

        private static T Get<T>(Func<Store, Dictionary<string, T>> pick, string key, T defaultValue)
        {
            lock (s_Lock)
            {
                return pick(Data).TryGetValue(key, out T value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(d => d.ints, key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(d => d.ints, key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            Set(d => d.floats, key, value);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(d => d.floats, key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(d => d.strings, key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(d => d.strings, key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store d = Data;
                return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Store d = Data;
                d.ints.Remove(key);
                d.floats.Remove(key);
                d.strings.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                s_Store = new Store();
                Save();
            }
        }

        // Writes the file (if GAME_PREFS_FILE is set).
        public static void Save()
        {
            lock (s_Lock)
            {
                string path = FilePath;
                if (!string.IsNullOrEmpty(path) && s_Store != null)
                {
                    File.WriteAllText(path, JsonConvert.SerializeObject(s_Store, Formatting.Indented));
                }
            }
        }
    }
}
