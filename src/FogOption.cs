/*
 * Connects the fog level in tmpSettingsData to a dropdown with five localized quality labels.
 * Awake fills the list, OnEnable shows the stored level and adds the change listener, and
 * OnDisable removes it. Choosing an entry saves its index as the fog level and sets the preset to
 * Custom.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FogOption : MonoBehaviour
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
        // The fog enum value doubles as the option position and must stay within 0–4. It is
        // applied before the listener is added, so it does not trigger SetValue.
        this.dropDown.value = dropDown.options.IndexOf(dropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.fog]);
        this.dropDown.onValueChanged.AddListener(this.SetValue);
    }
    private void OnDisable()
    {
        this.dropDown.onValueChanged.RemoveListener(this.SetValue);
    }

    public void SetValue(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
        Singleton<JsonManager>.Access.tmpSettingsData.video.fog = (SettingsData.Video.QualitySelect)index;
    }
}
