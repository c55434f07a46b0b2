/*
 * Mirrors the bloom level of tmpSettingsData in a five-entry localized dropdown. Awake adds the
 * labels, OnEnable selects the stored level and subscribes, and OnDisable unsubscribes. Any pick
 * stores the entry's index as the bloom level and sets the overall preset to Custom.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BloomOption : MonoBehaviour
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
        // The stored level's numeric value is taken as the option position, so it must be 0–4. It
        // is assigned before AddListener, so this restore does not call SetValue.
        this.dropDown.value = dropDown.options.IndexOf(dropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.bloom]);
        this.dropDown.onValueChanged.AddListener(this.SetValue);
    }

    private void OnDisable()
    {
        this.dropDown.onValueChanged.RemoveListener(this.SetValue);
    }

    public void SetValue(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
        Singleton<JsonManager>.Access.tmpSettingsData.video.bloom = (SettingsData.Video.QualitySelect)index;
    }
}
