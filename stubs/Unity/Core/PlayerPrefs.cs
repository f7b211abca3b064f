// Stand-in for UnityEngine.PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json in Engine.DataFolder, written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store s_Store;
        private static string s_Folder;

        private static string FilePath => Path.Combine(Engine.DataFolder, "PlayerPrefs.json");

        internal static void Unload()
        {
            s_Store = null;
            s_Folder = null;
        }

        private static Store Data
        {
            get
            {
                string folder = Engine.DataFolder;
                if (s_Store != null && s_Folder == folder) return s_Store;
                s_Folder = folder;
                s_Store = null;
                string file = FilePath;
                if (File.Exists(file))
                {
                    try { s_Store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)); }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message); }
                }
                s_Store ??= new Store();
                s_Store.ints ??= new Dictionary<string, int>();
                s_Store.strings ??= new Dictionary<string, string>();
                return s_Store;
            }
        }

        private static void Write()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }

        private static void RemoveEverywhere(Store s, string key)
        {
            s.ints.Remove(key);
            s.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            var s = Data;
            RemoveEverywhere(s, key);
            s.ints[key] = value;
            Write();
        }

        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static void DeleteKey(string key)
        {
            RemoveEverywhere(Data, key);
            Write();
        }
    }
}
