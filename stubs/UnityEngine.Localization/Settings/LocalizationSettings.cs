// Stand-in for Unity Localization's LocalizationSettings: the locales the game ships (listed in
// Resources/Localization/Locales.json, in order), the selected locale, and the string database.
// Everything loads from files at first use, so initialization is complete at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    public class LocalizationSettings : ScriptableObject
    {
        private static LocalizationSettings instance;
        private static LocalesProvider availableLocales;
        private static LocalizedStringDatabase stringDatabase;
        private static Locale selectedLocale;

        public static event Action<Locale> SelectedLocaleChanged;

        private static LocalizationSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = CreateInstance<LocalizationSettings>();
                    instance.name = "LocalizationSettings";
                }
                return instance;
            }
        }

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get { return new AsyncOperationHandle<LocalizationSettings>(Instance); }
        }

        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (availableLocales == null)
                {
                    availableLocales = new LocalesProvider();
                    foreach (string code in LocalizationFiles.LocaleCodes())
                    {
                        availableLocales.Locales.Add(Locale.CreateLocale(code));
                    }
                }
                return availableLocales;
            }
        }

        public static LocalizedStringDatabase StringDatabase
        {
            get
            {
                if (stringDatabase == null)
                {
                    stringDatabase = new LocalizedStringDatabase();
                }
                return stringDatabase;
            }
        }

        // With none selected (or null assigned) the startup choice applies again: the locale of the
        // system's language if the game ships it, else the first available locale.
        public static Locale SelectedLocale
        {
            get
            {
                if (selectedLocale == null)
                {
                    selectedLocale = StartupLocale();
                }
                return selectedLocale;
            }
            set
            {
                Locale previous = selectedLocale;
                selectedLocale = value;
                if (SelectedLocale != previous)
                {
                    SelectedLocaleChanged?.Invoke(SelectedLocale);
                }
            }
        }

        private static Locale StartupLocale()
        {
            List<Locale> locales = AvailableLocales.Locales;
            string system = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            foreach (Locale locale in locales)
            {
                // Only a locale whose code equals the system's two-letter language name matches,
                // so a regional locale such as "fr-CA" is never chosen here, unlike Unity's system
                // locale selector, which tries the full UI culture before its parent language.
                if (locale.Identifier.Code == system)
                {
                    return locale;
                }
            }
            return locales.Count > 0 ? locales[0] : null;
        }
    }

    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }
}
