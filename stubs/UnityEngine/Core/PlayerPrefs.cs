// Stand-in for the game engine's (UnityEngine) PlayerPrefs: a JSON file (env PLAYERPREFS_PATH, else PlayerPrefs.json in the working folder), loaded on first use, written by Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        static string FilePath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
                return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json") : p;
            }
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return data;
                using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    JsonElement e;
                    if (doc.RootElement.TryGetProperty("ints", out e)) foreach (var p in e.EnumerateObject()) data[p.Name] = p.Value.GetInt32();
                    if (doc.RootElement.TryGetProperty("floats", out e)) foreach (var p in e.EnumerateObject()) data[p.Name] = p.Value.GetSingle();
                    if (doc.RootElement.TryGetProperty("strings", out e)) foreach (var p in e.EnumerateObject()) data[p.Name] = p.Value.GetString();
                }
                return data;
            }
        }

        // Drops unsaved values; the next use reads the file again (stand-in's own, used by Engine.Reset).
        internal static void Reload() { data = null; }

        static T Get<T>(string key, T defaultValue) { object v; return Data.TryGetValue(key, out v) && v is T t ? t : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Data[key] = value; }
        public static void SetFloat(string key, float value) { Data[key] = value; }
        public static void SetString(string key, string value) { Data[key] = value; }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { Data.Remove(key); }
        public static void DeleteAll() { Data.Clear(); }

        /// <summary>
        /// Values reach the file only when Save is called; Unity also writes its prefs to disk when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            var path = Path.GetFullPath(FilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var s = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(s, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var kind in new[] { "ints", "floats", "strings" })
                    {
                        w.WriteStartObject(kind);
                        foreach (var kv in Data)
                        {
                            if (kind == "ints" && kv.Value is int i) w.WriteNumber(kv.Key, i);
                            else if (kind == "floats" && kv.Value is float f) w.WriteNumber(kv.Key, f);
                            else if (kind == "strings" && kv.Value is string str) w.WriteString(kv.Key, str);
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(path, s.ToArray());
            }
        }
    }
}
