// Stand-in for Unity Localization's StringTable and StringTableEntry: one table of one locale,
// read from the shipped file Resources/Localization/<Table>/<localeCode>.json ({ "KEY": "text" }).
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat;

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        internal StringTableEntry(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; set; }

        public string LocalizedValue
        {
            get { return GetLocalizedString(); }
        }

        // The text as stored; with arguments it is run through Smart.Format.
        public string GetLocalizedString(params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return Value;
            }
            return Smart.Format(Value, args);
        }
    }

    public class StringTable : ScriptableObject
    {
        private readonly Dictionary<string, StringTableEntry> entries = new Dictionary<string, StringTableEntry>();

        internal StringTable(string tableCollectionName, LocaleIdentifier localeIdentifier, Dictionary<string, string> values)
        {
            TableCollectionName = tableCollectionName;
            LocaleIdentifier = localeIdentifier;
            name = tableCollectionName + "_" + localeIdentifier.Code;
            foreach (KeyValuePair<string, string> pair in values)
            {
                entries[pair.Key] = new StringTableEntry(pair.Key, pair.Value);
            }
        }

        public string TableCollectionName { get; }

        public LocaleIdentifier LocaleIdentifier { get; }

        // Null when the table has no entry for the key, as in Unity.
        public StringTableEntry GetEntry(string key)
        {
            if (key == null)
            {
                return null;
            }
            StringTableEntry entry;
            entries.TryGetValue(key, out entry);
            return entry;
        }

        public StringTableEntry GetEntryFromReference(TableEntryReference entryReference)
        {
            return GetEntry(entryReference.Key);
        }
    }
}
