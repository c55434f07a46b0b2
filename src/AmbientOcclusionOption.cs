/*
 * Binds one dropdown to the ambient occlusion level in the working settings copy, tmpSettingsData.
 * Awake adds five localized labels, OnEnable shows the stored level and starts listening, and
 * OnDisable stops listening. Picking an entry stores its index as the level and switches the
 * overall preset to Custom.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class AmbientOcclusionOption : MonoBehaviour
{
    public TMP_Dropdown dropDown;

    void Awake()
    {
        dropDown.AddOptions(new List<string>
        {
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_ULTRA"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_HIGH"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_MEDIUM"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_LOW"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_NONE")
        });
    }
    void OnEnable()
    {
        // The enum's numeric value is used directly as the option position, so it must be 0–4 or
        // the lookup throws. The value is set before AddListener, so restoring it does not call
        // SetValue and flip the preset to Custom.
        this.dropDown.value = dropDown.options.IndexOf(dropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.ambientOcclusion]);
        this.dropDown.onValueChanged.AddListener(this.SetValue);
    }
    private void OnDisable()
    {
        this.dropDown.onValueChanged.RemoveListener(this.SetValue);
    }

    public void SetValue(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
        Singleton<JsonManager>.Access.tmpSettingsData.video.ambientOcclusion = (SettingsData.Video.QualitySelect)index;
    }
}
