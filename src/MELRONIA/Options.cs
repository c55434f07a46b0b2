/*
 * Exposes five volume settings as static properties that read and write FMOD Studio global
 * parameters directly, with no cached copy. Writes pass through SetVolume, which accepts only
 * 0..1. InitSoundsSettings copies the saved audio settings from JsonManager into these properties
 * and is meant to run when the game or the options start.
 */
using UnityEngine;

namespace MELRONIA
{
    public static class Options
    {
        /// <summary>
        /// Each property pairs a getter and setter on the same parameter path, so reading back
        /// returns whatever FMOD currently holds.
        /// </summary>
        public static float MasterVolume { get => GetVolume("parameter:/Options/Master Volume"); set => SetVolume("parameter:/Options/Master Volume", value); }
        public static float HUDVolume { get => GetVolume("parameter:/Options/HUD Volume"); set => SetVolume("parameter:/Options/HUD Volume", value); }
        public static float MusicVolume { get => GetVolume("parameter:/Options/Music Volume"); set => SetVolume("parameter:/Options/Music Volume", value); }
        public static float SFXVolume { get => GetVolume("parameter:/Options/SFX Volume"); set => SetVolume("parameter:/Options/SFX Volume", value); }
        public static float VocalsVolume { get => GetVolume("parameter:/Options/Vocals Volume"); set => SetVolume("parameter:/Options/Vocals Volume", value); }

        private static void SetVolume(string enventPath, float value)
        {
            // A value outside 0..1, such as 1.2, is logged and dropped, and the parameter keeps
            // its previous value.
            if (value < 0 || value > 1) {
                Debug.LogError("MELRONIA.Options ('" + enventPath + "'): doit-être une valeur entre 0f et 1f. La valeur actuelle est: " + value.ToString());
                return;
            }
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName(enventPath, value);
        }
        private static float GetVolume(string enventPath)
        {
            var value = -1f;
            FMODUnity.RuntimeManager.StudioSystem.getParameterByName(enventPath, out value);
            return value;
        }


        /// <summary>
        /// Méthode à appler au démmarage jeu ou des options
        /// </summary>
        public static void InitSoundsSettings()
        {
            // Every assignment goes through SetVolume, so an out-of-range saved value only logs an
            // error and leaves that channel unchanged while the others are still applied.
            MasterVolume = JsonManager.Access.settingsData.audio.masterVolume;
            HUDVolume = JsonManager.Access.settingsData.audio.hudVolume;
            SFXVolume = JsonManager.Access.settingsData.audio.sfxVolume;
            MusicVolume = JsonManager.Access.settingsData.audio.musicVolume;
            VocalsVolume = JsonManager.Access.settingsData.audio.voiceVolume;
        }
    }
}
