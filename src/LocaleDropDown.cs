/*
 * Waits for Unity Localization to initialise, then lists every available locale by name in a UI
 * Dropdown and preselects the active one. Picking an entry switches the selected locale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class LocaleDropdown : MonoBehaviour
{
    public Dropdown dropdown;
    

    IEnumerator Start()
    {
        yield return LocalizationSettings.InitializationOperation;
        
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        int selected = 0;
        for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; ++i)
        {
            var locale = LocalizationSettings.AvailableLocales.Locales[i];
            if (LocalizationSettings.SelectedLocale == locale)
                selected = i;
            // Options are added in the same order as AvailableLocales.Locales, so a dropdown index
            // maps straight back to a locale.
            options.Add(new Dropdown.OptionData(locale.name));
        }
        dropdown.options = options;
        
        // The value is set before the listener is attached, so this initial selection does not
        // call LocaleSelected.
        dropdown.value = selected;
        dropdown.onValueChanged.AddListener(LocaleSelected);
    }

    static void LocaleSelected(int index)
    {
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[index];
    }
}
