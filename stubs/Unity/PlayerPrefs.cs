// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// PlayerPrefs kept in <Engine.DataFolder>/PlayerPrefs.json; every change is written at once, so saved data
// survives a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // value kinds: "i" int, "f" float, "s" string
        sealed class Entry { public string t { get; set; } public string v { get; set; } }

        static Dictionary<string, Entry> _data;
        static readonly object _lock = new object();

        /// <summary>
        /// Unity's PlayerPrefs has no such path; it keeps its data in a platform store such as the
        /// registry on Windows.
        /// </summary>
        public static string FilePath { get { return Path.Combine(Engine.DataFolder, "PlayerPrefs.json"); } }

        /// <summary>Drops the in-memory copy; the next access reads the file again (Engine.Reset, DataFolder change).</summary>
        internal static void Forget() { lock (_lock) _data = null; }

        static Dictionary<string, Entry> Data
        {
            get
            {
                if (_data != null) return _data;
                _data = new Dictionary<string, Entry>();
                var path = FilePath;
                if (File.Exists(path))
                {
                    try
                    {
                        var loaded = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
                        if (loaded != null) _data = loaded;
                    }
                    catch (Exception ex) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + ex.Message); }
                }
                return _data;
            }
        }

        static void Write()
        {
            var path = FilePath;
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(_data, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }

        static void Set(string key, string type, string value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (_lock)
            {
                Data[key] = new Entry { t = type, v = value };
                Write();
            }
        }

        static Entry Get(string key, string type)
        {
            lock (_lock)
            {
                if (key != null && Data.TryGetValue(key, out var e) && e.t == type) return e;
                return null;
            }
        }

        public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            var e = Get(key, "i");
            return e != null && int.TryParse(e.v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            var e = Get(key, "f");
            return e != null && float.TryParse(e.v, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            var e = Get(key, "s");
            return e != null ? e.v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (_lock) return key != null && Data.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                if (key != null && Data.Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                Data.Clear();
                Write();
            }
        }

        /// <summary>Everything is already on disk; kept for the game's calls.</summary>
        public static void Save()
        {
            lock (_lock)
            {
                if (_data != null) Write();
            }
        }
    }
}
