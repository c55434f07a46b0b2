/*
 * Holds the user settings in three serializable groups (game, audio, video) that JsonUtility
 * writes to and reads from the config file. The parameterless constructor sets fixed defaults, the
 * copy constructor duplicates another instance field by field, and Init overlays values detected
 * from the display and the system culture. Compare tells whether two instances match in every
 * field. Static helpers apply resolution and display mode to the Screen and turn FullScrMode into
 * a localized label or a Unity FullScreenMode.
 */
using System;
using UnityEngine;


[Serializable]
public class SettingsData
{
    
    #region Enum

    /// <summary>
    /// JsonManager uses (int)language as an index into the available locales, so EN, FR, ES must
    /// stay in the same order as that locale list.
    /// </summary>
    public enum Language
    {
        EN,
        FR,
        ES
    }

    public enum KeyboardMode
    {
        AZERTY,
        QWERTY
    }

    public enum FullScrMode
    {
        FULL,
        BORDELESS,
        WINDOWED,
    }

    public enum HUDScaleMode
    {
        NORMAL,
        LARGE
    }

    #endregion

    /// <summary>
    /// Each group is a struct held in a field: settingsData.game.language can be set in place, but
    /// a copy taken into a local variable must be assigned back.
    /// </summary>
    public Game game;

    [Serializable]
    public struct Game
    {
        public Language language;
        public KeyboardMode keyboardMode;
        public HUDScaleMode hudScaleMode;

        public bool Compare(Game g)
        {
            return this.language == g.language && this.keyboardMode == g.keyboardMode && this.hudScaleMode == g.hudScaleMode;
        }
    }

    public Audio audio;

    [Serializable]
    public struct Audio
    {
        public float masterVolume;

        public float musicVolume;

        public float sfxVolume;

        public float hudVolume;

        public float voiceVolume;

        /// <summary>
        /// Exact float equality, so a value of 0.7 against 0.70001 counts as a change.
        /// </summary>
        public bool Compare(Audio a)
        {
            return masterVolume == a.masterVolume &&
                   musicVolume == a.musicVolume &&
                   sfxVolume == a.sfxVolume &&
                   hudVolume == a.hudVolume &&
                   voiceVolume == a.voiceVolume;
        }
    }

    public Video video;

    [Serializable]
    public struct Video
    {
        /// <summary>
        /// Equals the member count of QualityWithoutUltra (High, Medium, Low).
        /// </summary>
        public const int QualityWithoutUltraLength = 3;
        public enum QualityOption
        {
            Ultra,
            High,
            Medium,
            Low,
            Custom,
        }

        public enum Quality
        {
            Ultra,
            High,
            Medium,
            Low,
        }

        /// <summary>
        /// The same names carry other numbers than in Quality: High is 1 in Quality but 0 here, so
        /// a direct cast between the two shifts every level by one.
        /// </summary>
        public enum QualityWithoutUltra
        {
            High,
            Medium,
            Low,
        }

        /// <summary>
        /// None is appended after the levels, so Ultra to Low keep their numbers from Quality and
        /// None is 4.
        /// </summary>
        public enum QualitySelect
        {
            Ultra,
            High,
            Medium,
            Low,
            None,
        }

        public enum QualityWithoutUltraSelect
        {
            High,
            Medium,
            Low,
            None,
        }

        /// <summary>
        /// fullScreen and fullScreenMode are stored separately, and Compare checks both.
        /// </summary>
        public Vector2Int resolution;
        public int refreshRate;

        public bool fullScreen;
        public FullScrMode fullScreenMode;

        public bool vSync;
        public int fps;

        public QualityOption quality;

        public QualitySelect directionalShadow;
        public Quality punctualShadow;
        public Quality areaShadow;
        public QualitySelect fog;
        public QualitySelect ambientOcclusion;
        public QualitySelect ssgi;
        public bool chromaticAberration;
        public QualitySelect bloom;
        public int msaa;

        /// <summary>
        /// Checks every field of the group; resolution is compared through its x and y components.
        /// </summary>
        public bool Compare(Video v)
        {
            return refreshRate == v.refreshRate && fullScreen == v.fullScreen && fullScreenMode == v.fullScreenMode && resolution.x == v.resolution.x && resolution.y == v.resolution.y &&
                   vSync == v.vSync && fps == v.fps && quality == v.quality && directionalShadow == v.directionalShadow && fog == v.fog &&
                   chromaticAberration == v.chromaticAberration && bloom == v.bloom && ambientOcclusion == v.ambientOcclusion &&
                   ssgi == v.ssgi && punctualShadow == v.punctualShadow && areaShadow == v.areaShadow && msaa == v.msaa;
        }
    }

    /// <summary>
    /// Fixed defaults that ignore the machine: volumes at 0.7, 1920x1080 at 60 Hz, exclusive full
    /// screen with vSync, every quality option at Ultra and msaa at 0.
    /// </summary>
    public SettingsData()
    {
        game.language = Language.EN;
        game.keyboardMode = KeyboardMode.QWERTY;
        game.hudScaleMode = HUDScaleMode.NORMAL;

        audio.masterVolume = 0.7f;
        audio.musicVolume = 0.7f;
        audio.sfxVolume = 0.7f;
        audio.hudVolume = 0.7f;
        audio.voiceVolume = 0.7f;

        video.resolution = new Vector2Int(1920, 1080);
        video.refreshRate = 60;

        video.fullScreenMode = FullScrMode.FULL;
        video.fullScreen = true;
        video.fps = 60;
        video.vSync = true;

        video.quality = Video.QualityOption.Ultra;

        video.directionalShadow = Video.QualitySelect.Ultra;
        video.punctualShadow = Video.Quality.Ultra;
        video.areaShadow = Video.Quality.Ultra;
        video.fog = Video.QualitySelect.Ultra;
        video.chromaticAberration = true;
        video.bloom = Video.QualitySelect.Ultra;
        video.ambientOcclusion = Video.QualitySelect.Ultra;
        video.ssgi = Video.QualitySelect.Ultra;
        video.msaa = 0;
    }

    /// <summary>
    /// Copies every field one by one; the groups are structs, so the new instance shares no state
    /// with refSettingsData.
    /// </summary>
    public SettingsData(SettingsData refSettingsData)
    {
        game.language = refSettingsData.game.language;
        game.keyboardMode = refSettingsData.game.keyboardMode;
        game.hudScaleMode = refSettingsData.game.hudScaleMode;

        audio.masterVolume = refSettingsData.audio.masterVolume;
        audio.musicVolume = refSettingsData.audio.musicVolume;
        audio.sfxVolume = refSettingsData.audio.sfxVolume;
        audio.hudVolume = refSettingsData.audio.hudVolume;
        audio.voiceVolume = refSettingsData.audio.voiceVolume;

        video.resolution = refSettingsData.video.resolution;
        video.refreshRate = refSettingsData.video.refreshRate;
        video.fullScreenMode = refSettingsData.video.fullScreenMode;
        video.fullScreen = refSettingsData.video.fullScreen;
        video.vSync = refSettingsData.video.vSync;
        video.fps = refSettingsData.video.fps;
        video.quality = refSettingsData.video.quality;
        video.directionalShadow = refSettingsData.video.directionalShadow;
        video.punctualShadow = refSettingsData.video.punctualShadow;
        video.areaShadow = refSettingsData.video.areaShadow;
        video.fog = refSettingsData.video.fog;
        video.chromaticAberration = refSettingsData.video.chromaticAberration;
        video.bloom = refSettingsData.video.bloom;
        video.ambientOcclusion = refSettingsData.video.ambientOcclusion;
        video.ssgi = refSettingsData.video.ssgi;
        video.msaa = refSettingsData.video.msaa;
    }

    public bool Compare(SettingsData s)
    {
        return game.Compare(s.game) && audio.Compare(s.audio) && video.Compare(s.video);
    }

    /// <summary>
    /// Initialize data by CultureInfo and with default setting
    /// </summary>
    public void Init()
    {
        // Native size of the main display, not of the game window: a 2560x1440 monitor gives
        // (2560, 1440) even when the game runs windowed.
        video.resolution = new Vector2Int(Display.main.systemWidth, Display.main.systemHeight);
        video.refreshRate = Screen.currentResolution.refreshRate;

        // A culture such as fr-CA gives "fr", upper-cased to "FR"; only French switches the
        // keyboard to AZERTY, and any culture other than French or Spanish falls back to English
        // with QWERTY.
        switch (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToUpper())
        {
            case "FR":
                game.language = Language.FR;
                game.keyboardMode = KeyboardMode.AZERTY;
                break;
            case "ES":
                game.language = Language.ES;
                game.keyboardMode = KeyboardMode.QWERTY;
                break;
            default:
                game.language = Language.EN;
                game.keyboardMode = KeyboardMode.QWERTY;
                break;
        }
    }
    
    // Static function //

    public static void SetResolution(Video resolution)
    {
        // Keeps the current Screen.fullScreenMode, so changing resolution leaves the display mode
        // as it is; SetDisplayMode changes that on its own.
        Screen.SetResolution(resolution.resolution.x, resolution.resolution.y, Screen.fullScreenMode, resolution.refreshRate);
    }

    public static void SetDisplayMode(UnityEngine.FullScreenMode fullScreenMode)
    {
        Screen.fullScreenMode = fullScreenMode;
    }

    /// <summary>
    /// Labels come from the "Setting menu" localization table.
    /// </summary>
    public static string GetFullScreenModeString(FullScrMode mode)
    {
        switch(mode)
        {
            case FullScrMode.FULL:
                return LocalizationManager.Access.GetLocalizedText("Setting menu", "VIDEO_FULLSCREEN_MODE_FULL");
            case FullScrMode.BORDELESS:
                return LocalizationManager.Access.GetLocalizedText("Setting menu", "VIDEO_FULLSCREEN_MODE_BORDELESS");
            case FullScrMode.WINDOWED:
                return LocalizationManager.Access.GetLocalizedText("Setting menu", "VIDEO_FULLSCREEN_MODE_WINDOWED");
        }
        // Reached only for a value outside the three named members.
        return string.Empty;
    }

    /// <summary>
    /// FULL maps to exclusive full screen, BORDELESS to a maximized window and WINDOWED to a
    /// window.
    /// </summary>
    public static UnityEngine.FullScreenMode GetFullScreenMode(FullScrMode mode)
    {
        switch (mode)
        {
            case FullScrMode.FULL:
                return UnityEngine.FullScreenMode.ExclusiveFullScreen;
            case FullScrMode.BORDELESS:
                return UnityEngine.FullScreenMode.MaximizedWindow;
            case FullScrMode.WINDOWED:
                return UnityEngine.FullScreenMode.Windowed;
        }

        // A value outside the enum falls back to MaximizedWindow, the same result as BORDELESS.
        return UnityEngine.FullScreenMode.MaximizedWindow;
    }
}
