/*
 * Binds a slider to one of five audio volumes stored as 0–1 fractions in JsonManager's
 * tmpSettingsData. GetConnectedValue scales the stored fraction up to the slider's range.
 * SetConnectedValue divides the slider value back down and writes it both to the settings data and
 * to the matching Options volume. For example, with maxValue 100 and a slider value of 75, 0.75 is
 * stored.
 */
using MELRONIA;
using TMPro;
using UnityEngine;

public class VolumeSlider : SliderBaseClass
{
    
    public enum VolumeType
    {
        Master,
        Music,
        SFX,
        HUD,
        Voice
    }
    
    public VolumeType volumeType;


    public override float GetConnectedValue()
    {
        // Starts at 1, so a value not matched below puts the slider at its maximum.
        float v = 1;
        switch (volumeType)
        {
            case VolumeType.Master:
                v = JsonManager.Access.tmpSettingsData.audio.masterVolume;
                break;
            case VolumeType.Music:
                v = JsonManager.Access.tmpSettingsData.audio.musicVolume;
                break;
            case VolumeType.SFX:
                v = JsonManager.Access.tmpSettingsData.audio.sfxVolume;
                break;
            case VolumeType.HUD:
                v = JsonManager.Access.tmpSettingsData.audio.hudVolume;
                break;
            case VolumeType.Voice:
                v = JsonManager.Access.tmpSettingsData.audio.voiceVolume;
                break;
        }

        // Converts the fraction to slider units; for example, 0.5 with maxValue 10 gives 5.
        return v * _refSlider.maxValue;
    }

    /// <summary>
    /// Each case writes the same fraction to tmpSettingsData and to Options, so both stay in step.
    /// A zero maxValue would make the division produce infinity or NaN.
    /// </summary>
    public override void SetConnectedValue(float value)
    {
        switch (volumeType)
        {
            case VolumeType.Master:
                JsonManager.Access.tmpSettingsData.audio.masterVolume = value / _refSlider.maxValue;
                Options.MasterVolume = value /  _refSlider.maxValue;
                break;
            case VolumeType.Music:
                JsonManager.Access.tmpSettingsData.audio.musicVolume = value / _refSlider.maxValue;
                Options.MusicVolume = value / _refSlider.maxValue;
                break;
            case VolumeType.SFX:
                JsonManager.Access.tmpSettingsData.audio.sfxVolume = value / _refSlider.maxValue;
                Options.SFXVolume = value / _refSlider.maxValue;
                break;
            case VolumeType.HUD:
                JsonManager.Access.tmpSettingsData.audio.hudVolume = value / _refSlider.maxValue;
                Options.HUDVolume = value / _refSlider.maxValue;
                break;
            case VolumeType.Voice:
                JsonManager.Access.tmpSettingsData.audio.voiceVolume = value / _refSlider.maxValue;
                // The Voice type maps to Options.VocalsVolume.
                Options.VocalsVolume = value / _refSlider.maxValue;
                break;
        }
    }
}
