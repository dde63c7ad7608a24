// Stand-in for the Unity engine's PlayerPrefs, kept as a JSON file (write-through).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path = Environment.GetEnvironmentVariable("GOLF_PREFS") is { Length: > 0 } p ? p : "golf.prefs";
        static string loadedFrom;
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string FilePath { get => path; set => path = value; }

        static Dictionary<string, object> Data
        {
            get
            {
                if (loadedFrom == path) return values;
                loadedFrom = path;
                values.Clear();
                if (!File.Exists(path)) return values;
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(path));
                    foreach (var section in doc.RootElement.EnumerateObject())
                        foreach (var e in section.Value.EnumerateObject())
                            values[e.Name] = section.Name switch
                            {
                                "ints" => e.Value.GetInt32(),
                                "floats" => e.Value.GetSingle(),
                                _ => (object)e.Value.GetString(),
                            };
                }
                catch (Exception e) { Debug.LogWarning($"PlayerPrefs: could not read {path}: {e.Message}"); }
                return values;
            }
        }

        static void Write()
        {
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var (section, type) in new[] { ("ints", typeof(int)), ("floats", typeof(float)), ("strings", typeof(string)) })
                {
                    w.WriteStartObject(section);
                    foreach (var kv in values)
                    {
                        if (kv.Value.GetType() != type) continue;
                        if (kv.Value is int i) w.WriteNumber(kv.Key, i);
                        else if (kv.Value is float f) w.WriteNumber(kv.Key, f);
                        else w.WriteString(kv.Key, (string)kv.Value);
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, ms.ToArray());
        }

        /// <summary>
        /// Each setter rewrites the whole file at once, while Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Data[key] = value; Write(); }
        static T Get<T>(string key, T defaultValue) => Data.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Write(); }
        public static void DeleteAll() { Data.Clear(); Write(); }
        public static void Save() { _ = Data; Write(); }
    }
}
