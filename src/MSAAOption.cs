/*
 * Binds a dropdown, whose entries are set up outside this code, to the msaa integer in
 * tmpSettingsData. That integer is read and stored as a plain option position.
 */
using UnityEngine;
using TMPro;

public class MSAAOption : MonoBehaviour
{
    public TMP_Dropdown dropDown;

    void Awake()
    {
        // Only the last entry is relabelled, with the localized NONE text; the others keep their
        // existing labels.
        dropDown.options[dropDown.options.Count - 1].text = Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_NONE");
    }
    void OnEnable()
    {
        // msaa indexes options directly, so it must be below the option count.
        this.dropDown.value = dropDown.options.IndexOf(dropDown.options[Singleton<JsonManager>.Access.tmpSettingsData.video.msaa]);
        this.dropDown.onValueChanged.AddListener(this.SetValue);
    }
    private void OnDisable()
    {
        this.dropDown.onValueChanged.RemoveListener(this.SetValue);
    }

    public void SetValue(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
        Singleton<JsonManager>.Access.tmpSettingsData.video.msaa = index;
    }
}
