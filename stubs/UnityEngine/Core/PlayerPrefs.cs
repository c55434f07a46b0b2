// Stand-in for Unity's UnityEngine.PlayerPrefs: values kept in playerprefs.json in the data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string File
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static Dictionary<string, object> Load()
        {
            return System.IO.File.Exists(File)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, object>();
        }

        private static void Set(string key, object value)
        {
            Dictionary<string, object> all = Load();
            all[key] = value;
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(all, Formatting.Indented));
        }

        private static object Get(string key)
        {
            return Load().TryGetValue(key, out object v) ? v : null;
        }

        public static bool HasKey(string key) { return Load().ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { object v = Get(key); return v == null ? defaultValue : System.Convert.ToInt32(v); }
        public static float GetFloat(string key, float defaultValue = 0f) { object v = Get(key); return v == null ? defaultValue : System.Convert.ToSingle(v); }
        public static string GetString(string key, string defaultValue = "") { object v = Get(key); return v == null ? defaultValue : v.ToString(); }

        public static void DeleteKey(string key)
        {
            Dictionary<string, object> all = Load();
            all.Remove(key);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(all, Formatting.Indented));
        }

        public static void DeleteAll()
        {
            System.IO.File.Delete(File);
        }

        public static void Save()
        {
        }
    }
}
