/*
 * Links a four-entry localized dropdown to the punctual shadow level in tmpSettingsData. Awake
 * adds the labels, OnEnable selects the stored level and subscribes, and OnDisable unsubscribes. A
 * pick stores the index as a Quality value, marks the preset Custom, and redraws the caption.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PunctualShadowOption : MonoBehaviour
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
        });
    }

    void OnEnable()
    {
        // Only four entries exist, so a stored value above 3 throws. It is set before subscribing,
        // so the restore does not call SetValue.
        this.dropDown.value = dropDown.options.IndexOf(dropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.punctualShadow]);
        this.dropDown.onValueChanged.AddListener(this.SetValue);
    }
    private void OnDisable()
    {
        this.dropDown.onValueChanged.RemoveListener(this.SetValue);
    }

    public void SetValue(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
        Singleton<JsonManager>.Access.tmpSettingsData.video.punctualShadow = (SettingsData.Video.Quality)index;

        dropDown.RefreshShownValue();
    }
}
