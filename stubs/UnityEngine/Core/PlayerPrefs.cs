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
            // Each set is written to disk at once, unlike Unity, which writes on Save or quit.
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(all, Formatting.Indented));
        }

        public static bool HasKey(string key) { return Load().ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
    }
}
