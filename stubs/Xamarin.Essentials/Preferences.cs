// Stand-in for Xamarin.Essentials (Preferences): the app's key/value settings, one value per key, kept by type in
// preferences.json in the device data folder (LocalApplicationData).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Persistent key/value settings. A key holds one value of one type: a Get of another type
    /// gives the default. Setting a string to null removes the key.
    /// </summary>
    public static class Preferences
    {
        /// <summary>The file's content: one map per value type.</summary>
        class Store
        {
            public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();

            public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();

            public Dictionary<string, double> Double { get; set; } = new Dictionary<string, double>();
        }

        static readonly object sync = new object();
        static string loadedPath;
        static Store store;

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        /// <summary>Runs <paramref name="action"/> on the store of the current data folder, saving it when <paramref name="save"/>.</summary>
        static T Use<T>(Func<Store, T> action, bool save)
        {
            lock (sync)
            {
                var path = FilePath;
                if (path != loadedPath)
                {
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                    loadedPath = path;
                }
                var result = action(store);
                if (save)
                    File.WriteAllText(path, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
                return result;
            }
        }

        static bool RemoveFrom(Store s, string key)
        {
            return s.String.Remove(key) | s.Int.Remove(key) | s.Double.Remove(key);
        }

        public static void Remove(string key)
        {
            Use(s => RemoveFrom(s, key), true);
        }

        public static void Clear()
        {
            Use(s => { s.String.Clear(); s.Int.Clear(); s.Double.Clear(); return true; }, true);
        }

        public static string Get(string key, string defaultValue)
        {
            return Use(s => s.String.TryGetValue(key, out var v) ? v : defaultValue, false);
        }

        public static int Get(string key, int defaultValue)
        {
            return Use(s => s.Int.TryGetValue(key, out var v) ? v : defaultValue, false);
        }

        public static double Get(string key, double defaultValue)
        {
            return Use(s => s.Double.TryGetValue(key, out var v) ? v : defaultValue, false);
        }

        public static void Set(string key, string value)
        {
            Use(s => { RemoveFrom(s, key); if (value != null) s.String[key] = value; return true; }, true);
        }

        public static void Set(string key, int value)
        {
            Use(s => { RemoveFrom(s, key); s.Int[key] = value; return true; }, true);
        }

        public static void Set(string key, double value)
        {
            Use(s => { RemoveFrom(s, key); s.Double[key] = value; return true; }, true);
        }
    }
}
