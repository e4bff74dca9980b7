// Stands in for UnityEngine.PlayerPrefs: kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // File shape: {"ints":{"key":1},"floats":{"key":0.5},"strings":{"key":"text"}}. Loaded on first
    // use; written by Save, on quit and at the end of a frame that changed it.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_Path;
        static bool s_Dirty;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                    Load();
                return s_Values;
            }
        }

        static void Load()
        {
            s_Values = new Dictionary<string, object>();
            s_Path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            s_Dirty = false;
            if (!File.Exists(s_Path))
                return;
            using (JsonDocument lDocument = JsonDocument.Parse(File.ReadAllText(s_Path)))
            {
                JsonElement lSection;
                JsonElement lRoot = lDocument.RootElement;
                if (lRoot.TryGetProperty("ints", out lSection))
                    foreach (JsonProperty lEntry in lSection.EnumerateObject())
                        s_Values[lEntry.Name] = lEntry.Value.GetInt32();
                if (lRoot.TryGetProperty("floats", out lSection))
                    foreach (JsonProperty lEntry in lSection.EnumerateObject())
                        s_Values[lEntry.Name] = lEntry.Value.GetSingle();
                if (lRoot.TryGetProperty("strings", out lSection))
                    foreach (JsonProperty lEntry in lSection.EnumerateObject())
                        s_Values[lEntry.Name] = lEntry.Value.GetString();
            }
        }

        static T Get<T>(string pKey, T pDefault)
        {
            object lValue;
            return Values.TryGetValue(pKey, out lValue) && lValue is T ? (T)lValue : pDefault;
        }

        static void Set(string pKey, object pValue)
        {
            Values[pKey] = pValue;
            s_Dirty = true;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
                s_Dirty = true;
        }

        public static void DeleteAll()
        {
            Values.Clear();
            s_Dirty = true;
        }

        public static void Save()
        {
            if (s_Values == null)
                return;
            using (MemoryStream lStream = new MemoryStream())
            {
                using (Utf8JsonWriter lWriter = new Utf8JsonWriter(lStream, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    lWriter.WriteStartObject();
                    WriteSection<int>(lWriter, "ints", (w, v) => w.WriteNumberValue(v));
                    WriteSection<float>(lWriter, "floats", (w, v) => w.WriteRawValue(v.ToString("R", CultureInfo.InvariantCulture)));
                    WriteSection<string>(lWriter, "strings", (w, v) => w.WriteStringValue(v));
                    lWriter.WriteEndObject();
                }
                Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
                File.WriteAllBytes(s_Path, lStream.ToArray());
            }
            s_Dirty = false;
        }

        static void WriteSection<T>(Utf8JsonWriter pWriter, string pName, System.Action<Utf8JsonWriter, T> pWrite)
        {
            pWriter.WriteStartObject(pName);
            foreach (KeyValuePair<string, object> lEntry in s_Values)
            {
                if (!(lEntry.Value is T))
                    continue;
                pWriter.WritePropertyName(lEntry.Key);
                pWrite(pWriter, (T)lEntry.Value);
            }
            pWriter.WriteEndObject();
        }

        internal static void SaveIfDirty()
        {
            if (s_Dirty)
                Save();
        }

        // Forgets the loaded values (unsaved changes too); the next use reads the file again.
        internal static void Drop()
        {
            s_Values = null;
            s_Dirty = false;
        }
    }
}
