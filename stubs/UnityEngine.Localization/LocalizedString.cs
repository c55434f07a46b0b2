// Stand-in for Unity Localization's UnityEngine.Localization.LocalizedString: a reference to an
// entry of a string table, looked up in the selected locale each time it is asked for.
// StringChanged handlers get the text when added, on RefreshString and when the locale changes.
using System;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public delegate void ChangeHandler(string value);

        [SerializeField] private TableReference m_TableReference;
        [SerializeField] private TableEntryReference m_TableEntryReference;
        [NonSerialized] private ChangeHandler changeHandlers;

        public LocalizedString()
        {
        }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            m_TableReference = tableReference;
            m_TableEntryReference = entryReference;
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(m_TableReference.TableCollectionName) || string.IsNullOrEmpty(m_TableEntryReference.Key); }
        }

        public event ChangeHandler StringChanged
        {
            add
            {
                if (changeHandlers == null)
                {
                    LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
                }
                changeHandlers += value;
                // The new handler gets the text at once, looked up synchronously; Unity
                // Localization may call it later, once the table has loaded.
                value(GetLocalizedString());
            }
            remove
            {
                changeHandlers -= value;
                if (changeHandlers == null)
                {
                    LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
                }
            }
        }

        public string GetLocalizedString()
        {
            return LocalizationSettings.StringDatabase.Lookup(m_TableReference, m_TableEntryReference, null);
        }

        public string GetLocalizedString(params object[] arguments)
        {
            return LocalizationSettings.StringDatabase.Lookup(m_TableReference, m_TableEntryReference, arguments);
        }

        // False when no handler listens, as in Unity.
        public bool RefreshString()
        {
            if (changeHandlers == null)
            {
                return false;
            }
            changeHandlers(GetLocalizedString());
            return true;
        }

        private void OnSelectedLocaleChanged(Locale locale)
        {
            RefreshString();
        }

        public override string ToString()
        {
            return "[" + m_TableReference + "]" + m_TableEntryReference;
        }
    }
}
