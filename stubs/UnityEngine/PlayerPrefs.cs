// Stand-in for Unity's UnityEngine.PlayerPrefs: string and int preferences kept in
// PlayerPrefs.json under Application.persistentDataPath, written on each Set. The file is read
// again whenever persistentDataPath changes.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// This stub lacks GetFloat, SetFloat, HasKey, DeleteKey, DeleteAll and Save, which Unity's
    /// PlayerPrefs has.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static Dictionary<string, object> s_Values;
        private static string s_LoadedPath;
        // Strings that look like dates stay strings.
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock)
            {
                object value;
                return Values().TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (s_Lock)
            {
                object value;
                return Values().TryGetValue(key, out value) && value is long ? (int)(long)value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, int value)
        {
            // Stored as long, the type ints come back as from the file.
            Set(key, (long)value);
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                Values()[key] = value;
                Directory.CreateDirectory(Application.persistentDataPath);
                // The file is written on every Set, whereas Unity keeps changes in memory until
                // PlayerPrefs.Save or the application quits.
                File.WriteAllText(FilePath(), JsonConvert.SerializeObject(s_Values));
            }
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        }

        private static Dictionary<string, object> Values()
        {
            if (s_Values == null || s_LoadedPath != Application.persistentDataPath)
            {
                s_LoadedPath = Application.persistentDataPath;
                string path = FilePath();
                s_Values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path), s_Settings)
                    : new Dictionary<string, object>();
            }
            return s_Values;
        }
    }
}
