/*
 * Maps the SSGI level in tmpSettingsData onto a dropdown of five localized quality labels. Awake
 * builds the list, OnEnable selects the stored level and listens, and OnDisable stops listening.
 * Each selection stores its index as a QualitySelect value and changes the overall preset to
 * Custom.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SSGIOption : MonoBehaviour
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
        // The ssgi enum value is read as an option position and must lie in 0–4. It is assigned
        // before AddListener, so the restore does not invoke SetValue.
        this.dropDown.value = dropDown.options.IndexOf(dropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.ssgi]);
        this.dropDown.onValueChanged.AddListener(this.SetValue);
    }

    private void OnDisable()
    {
        this.dropDown.onValueChanged.RemoveListener(this.SetValue);
    }

    public void SetValue(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
        Singleton<JsonManager>.Access.tmpSettingsData.video.ssgi = (SettingsData.Video.QualitySelect)index;
    }
}
