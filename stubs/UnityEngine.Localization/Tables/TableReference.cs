// Stand-in for Unity Localization's TableReference and TableEntryReference: the name of a string
// table and the key of an entry in it, each convertible from a plain string.
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference
    {
        [SerializeField] private string m_TableCollectionName;

        public string TableCollectionName
        {
            get { return m_TableCollectionName; }
        }

        public static implicit operator TableReference(string tableCollectionName)
        {
            return new TableReference { m_TableCollectionName = tableCollectionName };
        }

        public override string ToString()
        {
            return m_TableCollectionName;
        }
    }

    [Serializable]
    public struct TableEntryReference
    {
        [SerializeField] private string m_Key;

        public string Key
        {
            get { return m_Key; }
        }

        public static implicit operator TableEntryReference(string key)
        {
            return new TableEntryReference { m_Key = key };
        }

        public override string ToString()
        {
            return m_Key;
        }
    }
}
