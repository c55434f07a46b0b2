/*
 * Drives the overall quality preset and keeps it in step with the effect controls under customTab.
 * Choosing index 0–3 writes that index into the effect fields of tmpSettingsData and reloads the
 * controls; index 4 is Custom and leaves the fields alone. When a child dropdown or toggle
 * changes, the preset dropdown is re-read from tmpSettingsData at end of frame, by which time the
 * child's own handler may have switched it to Custom.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class QualitySelection : MonoBehaviour
{
    public TMP_Dropdown qualityDropDown;
    public GameObject customTab;


    private List<TMP_Dropdown> allDropdown;
    private List<ToggleController> allToggles;

    void Awake()
    {
        qualityDropDown.AddOptions(new List<string>
        {
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_ULTRA"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_HIGH"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_MEDIUM"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_LOW"),
            Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "QUALITY_SELECTION_OPTION_CUSTOM")
        });

        // Collected once in Awake, so controls added to customTab later are not tracked.
        allDropdown = customTab.GetComponentsInChildren<TMP_Dropdown>().ToList();
        allToggles = customTab.GetComponentsInChildren<ToggleController>().ToList();
    }

    void Start()
    {
        // Subscribed in Start, after the first OnEnable, so the first preset assignment in
        // OnEnable does not reach ChangeQuality.
        allDropdown.ForEach(a => a.onValueChanged.AddListener(DropDownValueChanged));
        allToggles.ForEach(a => a.callback.AddListener(ToggleValueChanged));

        qualityDropDown.onValueChanged.AddListener(ChangeQuality);
    }

    void OnEnable()
    {
        qualityDropDown.value = qualityDropDown.options.IndexOf(qualityDropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.quality]);
        SetQuality((int)Singleton<JsonManager>.Access.tmpSettingsData.video.quality);
    }

    private void OnDestroy()
    {
        qualityDropDown.onValueChanged.RemoveListener(ChangeQuality);
        allDropdown.ForEach(a => a.onValueChanged.RemoveListener(DropDownValueChanged));
    }

    void ChangeQuality(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = (SettingsData.Video.QualityOption)index;
        SetQuality(index);

        allDropdown.ForEach(a =>
        {
            // Turning the parent off and on reruns OnEnable on it and its children, so each option
            // control reloads the value SetQuality just wrote.
            a.transform.parent.gameObject.SetActive(false);
            a.transform.parent.gameObject.SetActive(true);
        });

        // Custom keeps the stored effect values, so its toggles are left as they are.
        if (index != 4)
            allToggles.ForEach(a =>
            {
                // Toggles are on for every preset except index 3, the Low entry.
                a.Refresh(index != 3);
            });
    }

    void DropDownValueChanged(int index)
    {
        StartCoroutine(ValueWait());
    }

    void ToggleValueChanged()
    {
        StartCoroutine(ValueWait());
    }

    IEnumerator ValueWait()
    {
        // Waiting until end of frame lets a child's handler run first, whatever the listener
        // order. If it set Custom, assigning 4 here fires ChangeQuality, which writes Custom again
        // and skips resetting the effects.
        yield return new WaitForEndOfFrame();
        qualityDropDown.value = qualityDropDown.options.IndexOf(qualityDropDown.options[(int)Singleton<JsonManager>.Access.tmpSettingsData.video.quality]);
    }

    private void SetQuality(int index)
    {
        if (index != 4)
        {
            Singleton<JsonManager>.Access.tmpSettingsData.video.ambientOcclusion = (SettingsData.Video.QualitySelect)index;
            Singleton<JsonManager>.Access.tmpSettingsData.video.areaShadow = (SettingsData.Video.Quality)index;
            Singleton<JsonManager>.Access.tmpSettingsData.video.bloom = (SettingsData.Video.QualitySelect)index;
            // On for presets 0–2 and off for 3; index 2, for example, gives true.
            Singleton<JsonManager>.Access.tmpSettingsData.video.chromaticAberration = index != 3 ? true : false;
            Singleton<JsonManager>.Access.tmpSettingsData.video.directionalShadow = (SettingsData.Video.QualitySelect)index;
            Singleton<JsonManager>.Access.tmpSettingsData.video.fog = (SettingsData.Video.QualitySelect)index;
            Singleton<JsonManager>.Access.tmpSettingsData.video.punctualShadow = (SettingsData.Video.Quality)index;
            // MSAA keeps the preset index itself, which MSAAOption uses as its option position.
            Singleton<JsonManager>.Access.tmpSettingsData.video.msaa = index;
        }
    }
}
