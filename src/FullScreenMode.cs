/*
 * Fills a left/right selector with one entry per FullScrMode value and applies the chosen mode to
 * the display at once. Both methods walk Enum.GetValues in the same order, so _selectOption is the
 * position linking an entry to its enum value.
 */
using System;
using UnityEngine;

public class FullScreenMode : LeftRightAbstract
{
    public override void ConstructOptions()
    {
        Array enums = Enum.GetValues(typeof(SettingsData.FullScrMode));
        for (int i = 0; i < enums.Length; i++)
        {
            // If no value matches the stored mode, _selectOption keeps whatever it held before.
            if ((SettingsData.FullScrMode)enums.GetValue(i) == Singleton<JsonManager>.Access.tmpSettingsData.video.fullScreenMode)
                _selectOption = i;

            Options.Add(new LeftRightAbstract.Option(SettingsData.GetFullScreenModeString((SettingsData.FullScrMode)enums.GetValue(i)), null));
        }
    }

    public override void SetSettings()
    {
        Array enums = Enum.GetValues(typeof(SettingsData.FullScrMode));

        Singleton<JsonManager>.Access.tmpSettingsData.video.fullScreenMode = (SettingsData.FullScrMode)enums.GetValue(_selectOption);
        SettingsData.SetDisplayMode(SettingsData.GetFullScreenMode(Singleton<JsonManager>.Access.tmpSettingsData.video.fullScreenMode));
    }
}
