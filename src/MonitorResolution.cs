/*
 * Lists the monitor's resolutions in a dropdown, applies a new choice immediately, and then asks
 * the player to confirm it. GenerateOptions builds the resolutions list and the labels in the same
 * order, so a dropdown index maps straight to a Resolution, and lastRes remembers the entry that
 * matched the stored settings. OnNewSelection writes the choice into tmpSettingsData and applies
 * it. If the confirmation is declined, it restores the values held in settingsData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MonitorResolution : DropdownAbstract
{
    /// <summary>
    /// Parallel to the dropdown options: entry i backs label i.
    /// </summary>
    private List<Resolution> resolutions;

    /// <summary>
    /// Set only in GenerateOptions; if nothing matches, it keeps its previous value, which is 0 on
    /// the first run.
    /// </summary>
    private int lastRes;

    public override void GenerateOptions()
    {
        resolutions = new List<Resolution>();
        Screen.resolutions.ToList().ForEach(x =>
        {
            // Drops exact duplicates and any mode below 60 Hz; for example, 1920x1080 at 59 Hz is
            // left out.
            if (!resolutions.Contains(x) && x.refreshRate >= 60)
            {
                resolutions.Add(x);
            }
        });

        // Labels follow this reversed order, and lastRes is an index into it.
        resolutions.Reverse();

        this._refDropDawn.ClearOptions();

        List<string> displayOptions = new List<string>();
        for (int i = 0; i < resolutions.Count; i++)
        {
            string resolutionString = resolutions[i].width.ToString() + "x" + resolutions[i].height.ToString() + " " + resolutions[i].refreshRate.ToString() + "hz";
            displayOptions.Add(resolutionString);

            if (resolutions[i].width == Singleton<JsonManager>.Access.tmpSettingsData.video.resolution.x &&
                resolutions[i].height == Singleton<JsonManager>.Access.tmpSettingsData.video.resolution.y &&
                Singleton<JsonManager>.Access.tmpSettingsData.video.refreshRate == resolutions[i].refreshRate)
            {
                lastRes = i;
            }
        }

        this._refDropDawn.AddOptions(displayOptions);

        // Setting it without notify means showing the saved choice does not run OnNewSelection and
        // reapply it.
        this._refDropDawn.SetValueWithoutNotify(lastRes);
        this._refDropDawn.RefreshShownValue();
    }

    public override void OnNewSelection(int index)
    {
        // Reselecting the mode already stored does nothing, so no confirmation appears.
        if (resolutions[index].width == Singleton<JsonManager>.Access.tmpSettingsData.video.resolution.x &&
            resolutions[index].height == Singleton<JsonManager>.Access.tmpSettingsData.video.resolution.y
            && resolutions[index].refreshRate == Singleton<JsonManager>.Access.tmpSettingsData.video.refreshRate)
        {
            return;
        }

        Singleton<JsonManager>.Access.tmpSettingsData.video.resolution.x = resolutions[index].width;
        Singleton<JsonManager>.Access.tmpSettingsData.video.resolution.y = resolutions[index].height;
        Singleton<JsonManager>.Access.tmpSettingsData.video.refreshRate = resolutions[index].refreshRate;
        SettingsData.SetResolution(Singleton<JsonManager>.Access.tmpSettingsData.video);
        Singleton<SettingPannelController>.Access.ConfirmOptions(
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONFIRM_PANEL_BACK_TITLE"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONFIRM_PANEL_BACK_DESC"),
            new UnityAction<bool>((bool callback) =>
            {
                // A true answer keeps the new mode. Otherwise width, height and refresh rate are
                // copied back from settingsData and reapplied, and the dropdown returns to lastRes
                // without firing OnNewSelection again.
                if (callback) return;

                Singleton<JsonManager>.Access.tmpSettingsData.video.resolution.x = Singleton<JsonManager>.Access.settingsData.video.resolution.x;
                Singleton<JsonManager>.Access.tmpSettingsData.video.resolution.y = Singleton<JsonManager>.Access.settingsData.video.resolution.y;
                Singleton<JsonManager>.Access.tmpSettingsData.video.refreshRate = Singleton<JsonManager>.Access.settingsData.video.refreshRate;
                SettingsData.SetResolution(Singleton<JsonManager>.Access.settingsData.video);

                this._refDropDawn.SetValueWithoutNotify(this.lastRes);
                this._refDropDawn.RefreshShownValue();
            }),
            false,
            true
        );
    }
}
