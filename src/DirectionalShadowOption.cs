/*
 * Ties the directional shadow level in tmpSettingsData to a dropdown of five localized quality
 * labels. Labels are added once on Awake; enabling selects the stored level and subscribes, and
 * disabling unsubscribes. A new choice is saved as a QualitySelect value and moves the overall
 * preset to Custom.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DirectionalShadowOption : MonoBehaviour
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
        // Enum value 2, for example, selects the third label; values outside 0–4 throw. Selecting
        // happens before subscribing, so the restore itself never runs SetValue.
        this.dropDown.value = dropDown.options.IndexOf(dropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.directionalShadow]);
        this.dropDown.onValueChanged.AddListener(this.SetValue);
    }
    private void OnDisable()
    {
        this.dropDown.onValueChanged.RemoveListener(this.SetValue);
    }

    public void SetValue(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
        Singleton<JsonManager>.Access.tmpSettingsData.video.directionalShadow = (SettingsData.Video.QualitySelect)index;
    }
}
