/*
 * Toggle bound to tmpSettingsData.video.vSync; each flip is stored and passed to OnValueChanged,
 * which VSyncFPSOption uses to show or hide its fps control.
 */
using UnityEngine;
using UnityEngine.Events;

public class VSyncOption : ToggleAbstract
{
    public UnityAction<bool> OnValueChanged = null;

    protected override bool InitialState()
    {
        return Singleton<JsonManager>.Access.tmpSettingsData.video.vSync;
    }

    protected override void OnToggle(bool value)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.vSync = value;
        this.OnValueChanged?.Invoke(value);
    }
}
