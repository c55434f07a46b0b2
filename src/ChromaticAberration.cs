/*
 * Toggle bound to the chromatic aberration flag in tmpSettingsData: InitialState supplies the
 * starting state, and OnToggle stores each flip and forwards it to any OnValueChanged subscriber.
 */
using UnityEngine;
using UnityEngine.Events;

public class ChromaticAberration : ToggleAbstract
{
    public UnityAction<bool> OnValueChanged = null;
    protected override bool InitialState()
    {
        return Singleton<JsonManager>.Access.tmpSettingsData.video.chromaticAberration;
    }

    protected override void OnToggle(bool value)
    {
        Singleton<JsonManager>.Access.tmpSettingsData.video.chromaticAberration = value;
        this.OnValueChanged?.Invoke(value);
    }
}
