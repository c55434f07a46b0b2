// Stand-in only: reads the shipped localization data under
// <output>/Resources/Localization/: Locales.json (["en", "fr", ...], the available locales in
// order) and <Table>/<localeCode>.json ({ "KEY": "text", ... }).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine.Localization.Settings
{
    internal static class LocalizationFiles
    {
        private static string Root
        {
            // Unity Localization loads its locales and tables through Addressables; this stub
            // reads plain JSON files beside the running program instead.
            get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization"); }
        }

        internal static List<string> LocaleCodes()
        {
            string path = Path.Combine(Root, "Locales.json");
            if (!File.Exists(path))
            {
                return new List<string>();
            }
            return JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(path));
        }

        internal static Dictionary<string, string> LoadTable(string tableName, string localeCode)
        {
            string path = Path.Combine(Root, tableName, localeCode + ".json");
            if (!File.Exists(path))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
        }
    }
}
