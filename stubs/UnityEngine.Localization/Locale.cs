// Stand-in for Unity Localization's UnityEngine.Localization.Locale and LocaleIdentifier: one
// language the game ships string tables for, named by its culture code ("en", "fr", "es").
using System;
using System.Globalization;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] private string m_Code;

        public LocaleIdentifier(string code)
        {
            m_Code = code;
        }

        public string Code
        {
            get { return m_Code; }
        }

        public CultureInfo CultureInfo
        {
            get { return string.IsNullOrEmpty(m_Code) ? null : CultureInfo.GetCultureInfo(m_Code); }
        }

        public override string ToString()
        {
            return m_Code;
        }
    }

    public class Locale : ScriptableObject
    {
        [SerializeField] private LocaleIdentifier m_Identifier;
        [SerializeField] private string m_LocaleName;

        public LocaleIdentifier Identifier
        {
            get { return m_Identifier; }
            set { m_Identifier = value; }
        }

        // As the editor names a new locale asset: the culture's English name and its code.
        public static Locale CreateLocale(string code)
        {
            Locale locale = CreateInstance<Locale>();
            locale.m_Identifier = new LocaleIdentifier(code);
            locale.m_LocaleName = locale.m_Identifier.CultureInfo.EnglishName + " (" + code + ")";
            locale.name = locale.m_LocaleName;
            return locale;
        }

        public override string ToString()
        {
            return m_LocaleName;
        }
    }
}
