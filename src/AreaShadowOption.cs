/*
 * Keeps a four-entry localized dropdown in step with the area shadow level in tmpSettingsData. It
 * fills the labels on Awake, selects the stored level and subscribes on enable, and unsubscribes
 * on disable. Each pick writes the index as a Quality value and marks the preset Custom.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class AreaShadowOption : MonoBehaviour
{
    public TMP_Dropdown dropDown;

    void Awake()
    {
        dropDown.AddOptions(new List<string>
        {
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_ULTRA"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_HIGH"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_MEDIUM"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_LOW")
        });
    }
    void OnEnable()
    {
        // With only four entries, a stored value above 3 is out of range here. The value is
        // assigned before subscribing, so the restore does not reach SetValue.
        this.dropDown.value = dropDown.options.IndexOf(dropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.areaShadow]);
        this.dropDown.onValueChanged.AddListener(this.SetValue);
    }
    private void OnDisable()
    {
        this.dropDown.onValueChanged.RemoveListener(this.SetValue);
    }

    public void SetValue(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
        Singleton<JsonManager>.Access.tmpSettingsData.video.areaShadow = (SettingsData.Video.Quality)index;
    }
}
