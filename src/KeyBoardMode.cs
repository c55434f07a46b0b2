/*
 * Left/right selector for the keyboard mode setting: options are the KeyboardMode enum names in
 * declaration order, the one equal to the working settings copy starts selected, and each step
 * stores the chosen position cast to the enum.
 */
using System;
using UnityEngine;

public class KeyBoardMode : LeftRightAbstract
{
    public override void ConstructOptions()
    {
        Array enumList = Enum.GetValues(typeof(SettingsData.KeyboardMode));

        for (int i = 0; i < enumList.Length; i++)
        {
            SettingsData.KeyboardMode language = (SettingsData.KeyboardMode)enumList.GetValue(i);
            if (Singleton<JsonManager>.Access.tmpSettingsData.game.keyboardMode == language) _selectOption = i;
            Options.Add(new Option(language.ToString()));
        }

    }


    public override void SetSettings()
    {
        Singleton<JsonManager>.Access.tmpSettingsData.game.keyboardMode = (SettingsData.KeyboardMode)_selectOption;
    }
}
