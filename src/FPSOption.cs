/*
 * Binds a frame-rate dropdown whose labels are plain integers to tmpSettingsData.video.fps. It
 * selects the matching label on enable and parses the chosen label back into fps on change.
 */
using UnityEngine;
using TMPro;
using System.Linq;

public class FPSOption : MonoBehaviour
{
    public TMP_Dropdown fpsDropDown;


    private void OnEnable()
    {
        // First throws if no label equals the stored fps, and int.Parse throws on any non-numeric
        // label.
        fpsDropDown.value = fpsDropDown.options.IndexOf(fpsDropDown.options.First(f => int.Parse(f.text) == Singleton<JsonManager>.Access.tmpSettingsData.video.fps));
        fpsDropDown.onValueChanged.AddListener(this.SetFPS);
    }

    private void OnDisable()
    {
        fpsDropDown.onValueChanged.RemoveListener(this.SetFPS);
    }

    public void SetFPS(int index)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.fps = int.Parse(fpsDropDown.options[index].text);
    }
}
