// Stand-in for Unity Localization's LocalizedStringDatabase: hands out the string tables of a
// locale, each loaded once from Resources/Localization/<Table>/<localeCode>.json.
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public class LocalizedStringDatabase
    {
        private readonly Dictionary<string, StringTable> tables = new Dictionary<string, StringTable>();

        // Null when the game ships no such table for the locale, as in Unity.
        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            if (locale == null)
            {
                locale = LocalizationSettings.SelectedLocale;
            }
            string tableName = tableReference.TableCollectionName;
            if (locale == null || string.IsNullOrEmpty(tableName))
            {
                return null;
            }
            string cacheKey = tableName + "/" + locale.Identifier.Code;
            StringTable table;
            if (!tables.TryGetValue(cacheKey, out table))
            {
                Dictionary<string, string> values = LocalizationFiles.LoadTable(tableName, locale.Identifier.Code);
                table = values == null ? null : new StringTable(tableName, locale.Identifier, values);
                tables[cacheKey] = table;
            }
            return table;
        }

        // The entry's text in the selected locale, run through Smart.Format when arguments are
        // given; a missing table or entry reads as Unity's missing-translation text.
        internal string Lookup(TableReference tableReference, TableEntryReference entryReference, object[] arguments)
        {
            StringTable table = GetTable(tableReference);
            StringTableEntry entry = table == null ? null : table.GetEntryFromReference(entryReference);
            if (entry == null)
            {
                return "No translation found for '" + entryReference.Key + "' in " + tableReference.TableCollectionName;
            }
            return entry.GetLocalizedString(arguments);
        }
    }
}
