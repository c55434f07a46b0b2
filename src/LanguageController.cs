/*
 * Left/right selector for the game language: each SettingsData.Language member is shown as the
 * native name of the available locale whose upper-cased culture name equals the member name.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;
using System;
using System.Linq;



public class LanguageController : LeftRightAbstract
{

    public override void ConstructOptions()
    {
        Array enumList = Enum.GetValues(typeof(SettingsData.Language));

        for (int i = 0; i < enumList.Length; i++)
        {
            SettingsData.Language lgMode = (SettingsData.Language)enumList.GetValue(i);
            if (Singleton<JsonManager>.Access.tmpSettingsData.game.language == lgMode) _selectOption = i;
            // First throws when no locale matches, so every member needs a matching locale.
            Options.Add(new Option(LocalizationSettings.AvailableLocales.Locales.First(l => l.Identifier.CultureInfo.Name.ToUpper() == lgMode.ToString()).Identifier.CultureInfo.NativeName));
        }

    }


    public override void SetSettings()
    {
        Singleton<JsonManager>.Access.tmpSettingsData.game.language = (SettingsData.Language)_selectOption;
    }
}
