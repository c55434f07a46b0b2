/*
 * UI tests of the settings window, driven by clicks, widget sets and key presses on paths built
 * from the constants below. OpenSettings accepts consent, then starts the program again on the
 * same data folder so the menu shows, and opens Settings. Edits go into the pending copy
 * (Pending); the saved copy changes only when the player leaves with Apply, while Leave or Cancel
 * takes the pending values back. The assertions compare the pending copy, the saved copy, engine
 * state such as Screen, QualitySettings and the locale, and the JSON files in the session's data
 * folder.
 */
using System.IO;
using System.Linq;
using MELRONIA;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests
    {
        private const string Window = "/Canvas/Menu/Settings";
        private const string Panel = Window + "/SettingsPanel";
        private const string Content = Panel + "/Body/ScrollView/Viewport/Content";
        /// <summary>
        /// The custom effect rows sit inside the Quality row of the Video tab's content.
        /// </summary>
        private const string Custom = Content + "/Quality(Clone)/Custom";
        /// <summary>
        /// The confirm and key dialogs are instances created under the settings window, hence
        /// "(Clone)".
        /// </summary>
        private const string Confirm = Window + "/ConfirmPanel(Clone)";
        private const string KeyPanel = Window + "/KeyPanel(Clone)";

        /// <summary>
        /// The unsaved working copy; JsonManager.Access.settingsData is the saved one it is
        /// compared against.
        /// </summary>
        private static SettingsData Pending => JsonManager.Access.tmpSettingsData;

        /// <summary>
        /// The first start asks for consent (accepting launches the first game); the next start
        /// shows the menu, whose Settings button opens the panel.
        /// </summary>
        private static Session OpenSettings()
        {
            Session s = new Session();
            s.Run("click /Canvas/Menu/Consent/Accept");
            // Starting again on the same DataFolder keeps what the first start wrote there.
            Program.Start(s.DataFolder);
            s.Run("frames 3\nclick /Canvas/Menu/Buttons/Settings");
            return s;
        }

        private static string Text(string path)
        {
            // GetComponentInChildren returns the first active TMP_Text on the object or its
            // children, so a path must lead to an object whose first text is the label wanted.
            return Interpreter.Resolve(path).GetComponentInChildren<TMP_Text>().text;
        }

        [Fact]
        public void ATabReplacesTheOptionsWithItsOwn()
        {
            using Session s = OpenSettings();
            s.Run($"click {Panel}/Tabs/Video");
            // Cast enumerates only the direct children, in hierarchy order, so the assertion
            // checks both which rows exist and their order.
            string[] rows = Interpreter.Resolve(Content).transform.Cast<Transform>().Select(t => t.name).ToArray();
            Assert.Equal(new[] { "DisplayMode(Clone)", "Resolution(Clone)", "ScreenResolution(Clone)", "Framerate(Clone)", "Quality(Clone)" }, rows);
        }

        [Fact]
        public void EachVideoEffectIsPendingAndMakesThePresetCustom()
        {
            using Session s = OpenSettings();
            // Nine effect widgets are changed in turn, then two frames run before the pending copy
            // is read.
            s.Run($"click {Panel}/Tabs/Video\nset {Custom}/AmbientOcclusion/Dropdown 1\nset {Custom}/DirectionalShadow/Dropdown 4\n"
                + $"set {Custom}/PunctualShadow/Dropdown 3\nset {Custom}/AreaShadow/Dropdown 2\nset {Custom}/Fog/Dropdown 4\n"
                + $"set {Custom}/Bloom/Dropdown 3\nset {Custom}/SSGI/Dropdown 2\nset {Custom}/MSAA/Dropdown 3\n"
                + $"click {Custom}/ChromaticAberration/Toggle\nframes 2");
            SettingsData.Video v = Pending.video;
            Assert.Equal(SettingsData.Video.QualityOption.Custom, v.quality);
            // All nine effect values are compared in one tuple; the toggle click turns chromatic
            // aberration from on to off.
            Assert.Equal((1, 4, 3, 2, 4, 3, 2, 3, false), ((int)v.ambientOcclusion, (int)v.directionalShadow, (int)v.punctualShadow,
                (int)v.areaShadow, (int)v.fog, (int)v.bloom, (int)v.ssgi, v.msaa, v.chromaticAberration));
            // Any single effect change switches the preset dropdown's label to "Custom".
            Assert.Equal("Custom", Text(Content + "/Quality(Clone)/Dropdown"));
            // The saved copy still holds Ultra fog, so the dropdowns wrote only to the pending
            // copy.
            Assert.Equal(SettingsData.Video.QualitySelect.Ultra, JsonManager.Access.settingsData.video.fog);
        }

        [Fact]
        public void AQualityPresetSetsEveryEffect()
        {
            using Session s = OpenSettings();
            // Preset index 3 must set every effect to 3, with MSAA and chromatic aberration off.
            s.Run($"click {Panel}/Tabs/Video\nset {Content}/Quality(Clone)/Dropdown 3");
            SettingsData.Video v = Pending.video;
            Assert.Equal((3, 3, 3, 3, 3, 3, 3, false), ((int)v.ambientOcclusion, (int)v.directionalShadow, (int)v.punctualShadow,
                (int)v.areaShadow, (int)v.fog, (int)v.bloom, v.msaa, v.chromaticAberration));
            // The Fog row's label must follow the preset and read "Low".
            Assert.Equal("Low", Text(Custom + "/Fog"));
        }

        [Fact]
        public void VSyncHidesTheFrameCapWhichSetsTheCap()
        {
            using Session s = OpenSettings();
            // The first click turns VSync off, and two frames pass so the FPS row can appear
            // before index 3 is chosen on it.
            s.Run($"click {Panel}/Tabs/Video\nclick {Content}/Framerate(Clone)/VSync/Toggle\nframes 2\nset {Content}/Framerate(Clone)/FPS/Dropdown 3");
            Assert.False(Pending.video.vSync);
            // FPS index 3 maps to a 120 cap.
            Assert.Equal(120, Pending.video.fps);
            s.Run($"click {Content}/Framerate(Clone)/VSync/Toggle");
            // Turning VSync back on hides the FPS row; transform.Find can still reach it while it
            // is inactive.
            Assert.False(GameObject.Find("Framerate(Clone)").transform.Find("FPS").gameObject.activeSelf);
        }

        [Fact]
        public void FullScreenArrowsApplyTheModeAtOnce()
        {
            using Session s = OpenSettings();
            // One Right arrow click moves the mode from exclusive full screen to borderless.
            s.Run($"click {Panel}/Tabs/Video\nclick {Content}/DisplayMode(Clone)/Right");
            Assert.Equal(SettingsData.FullScrMode.BORDELESS, Pending.video.fullScreenMode);
            // The mode is applied to the screen at once, as MaximizedWindow, without waiting for
            // the Apply button.
            Assert.Equal(UnityEngine.FullScreenMode.MaximizedWindow, Screen.fullScreenMode);
            Assert.Equal("Borderless window", Text(Content + "/DisplayMode(Clone)/Value"));
        }

        [Fact]
        public void AResolutionIsKeptOnConfirmAndTakenBackOnRefusal()
        {
            using Session s = OpenSettings();
            // Resolution index 4 is applied at once (1280 by 720) and opens the confirm dialog.
            s.Run($"click {Panel}/Tabs/Video\nset {Content}/Resolution(Clone)/Dropdown 4");
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            s.Run($"click {Confirm}/Cancel");
            // Cancel puts the screen back to 1920 by 1080, and the pending copy never took the
            // refused width.
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
            Assert.Equal(1920, Pending.video.resolution.x);
            // Index 3 is confirmed, then the screen resolution dropdown is set to index 0.
            s.Run($"set {Content}/Resolution(Clone)/Dropdown 3\nclick {Confirm}/Apply\nset {Content}/ScreenResolution(Clone)/Dropdown 0");
            Assert.Equal(1600, Pending.video.resolution.x);
            // The pending width stays 1600 while the screen shows 1024 by 768, so the two
            // dropdowns set different things.
            Assert.Equal((1024, 768), (Screen.width, Screen.height));
        }

        [Fact]
        public void AVolumeSliderSetsItsChannelAndThePendingSettings()
        {
            using Session s = OpenSettings();
            // The slider runs from 0 to 100, so 25 becomes 0.25.
            s.Run($"click {Panel}/Tabs/Audio\nset {Content}/MusicVolume(Clone)/Slider 25");
            Assert.Equal(0.25f, Pending.audio.musicVolume);
            Assert.Equal(0.25f, Options.MusicVolume);
            // The SFX channel keeps its default 0.7, so the slider touched only its own channel.
            Assert.Equal(0.7f, Options.SFXVolume);
        }

        [Fact]
        public void TheChosenLanguageAppliesOnLeavingAndTheTextsFollow()
        {
            using Session s = OpenSettings();
            // Right on the language row gives FR and Left on the keyboard row gives AZERTY.
            s.Run($"click {Panel}/Tabs/Game\nclick {Content}/Language(Clone)/Right\nclick {Content}/KeyboardLayout(Clone)/Left");
            Assert.Equal((SettingsData.Language.FR, SettingsData.KeyboardMode.AZERTY), (Pending.game.language, Pending.game.keyboardMode));
            // The locale is still English here because the language applies only on leaving.
            Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
            s.Run($"click {Panel}/Back");
            // Going back with pending changes opens the confirm dialog, still in English.
            Assert.Equal("Leave", Text(Confirm + "/Leave"));
            // Apply then reopens Settings on the Video tab so its rows are rebuilt in the new
            // language.
            s.Run($"click {Confirm}/Apply\nclick /Canvas/Menu/Buttons/Settings\nclick {Panel}/Tabs/Video");
            string locale = LocalizationSettings.SelectedLocale.Identifier.Code;
            // The menu's own labels follow too.
            string[] texts = { Text(Content + "/DisplayMode(Clone)/Value"), Text("/Canvas/Menu/Buttons/NewGame"), Text(Panel + "/Tabs/Video") };
            // The locale is read first and reset before any assertion can throw, so a failing
            // check cannot leave French selected.
            LocalizationSettings.SelectedLocale = null;
            Assert.Equal("fr", locale);
            Assert.Equal(new[] { "Plein écran", "Nouvelle partie", "Vidéo" }, texts);
        }

        [Fact]
        public void ARebindTakesTheNextKeyApplyKeepsItCancelGivesTheOldOneBack()
        {
            using Session s = OpenSettings();
            // Clicking a key button opens the key dialog, which takes the next key pressed and
            // shows it as "K".
            s.Run($"click {Panel}/Tabs/Controls\nclick {Content}/Pause(Clone)/Key\nkey k");
            Assert.Equal("K", Text(KeyPanel + "/Key"));
            // Speed0 is rebound to j and then cancelled, so it must keep Numpad0.
            s.Run($"click {KeyPanel}/Apply\nclick {Content}/Speed0(Clone)/Key\nkey j\nclick {KeyPanel}/Cancel");
            Assert.Equal(("K", "Numpad0"), (Text(Content + "/Pause(Clone)/Key"), Text(Content + "/Speed0(Clone)/Key")));
            // A third rebind is applied so that the controls file is written with k in it.
            s.Run($"click {Content}/Speed1(Clone)/Key\nkey h\nclick {KeyPanel}/Apply");
            string saved = File.ReadAllText(Path.Combine(s.DataFolder, "config_controls.json"));
            Assert.Contains("<Keyboard>/k", saved);
            // The cancelled j binding must never reach the saved file.
            Assert.DoesNotContain("<Keyboard>/j", saved);
            // The live input action now answers to k, not only the text on the button.
            Assert.Equal("<Keyboard>/k", Singleton<InputManager>.Access.InputControls.Game.PauseAndResume.bindings[0].effectivePath);
        }

        [Fact]
        public void LeavingWithConfirmSavesAndAppliesEverySetting()
        {
            using Session s = OpenSettings();
            // MSAA, fog and directional shadow are changed, VSync is turned off with a 120 cap,
            // and then the player leaves with Apply.
            s.Run($"click {Panel}/Tabs/Video\nset {Custom}/MSAA/Dropdown 3\nset {Custom}/Fog/Dropdown 4\nset {Custom}/DirectionalShadow/Dropdown 2\n"
                + $"click {Content}/Framerate(Clone)/VSync/Toggle\nframes 2\nset {Content}/Framerate(Clone)/FPS/Dropdown 3\n"
                + $"click {Panel}/Back\nclick {Confirm}/Apply");
            // Apply writes the new MSAA value to config.json in the data folder.
            Assert.Contains("\"msaa\": 3", File.ReadAllText(Path.Combine(s.DataFolder, "config.json")));
            SettingsManager m = Singleton<SettingsManager>.Access;
            // A 120 cap with VSync off gives targetFrameRate 120 and vSyncCount 0.
            Assert.Equal((120, 0), (Application.targetFrameRate, QualitySettings.vSyncCount));
            Assert.Equal(MSAASamples.None, m.customQuality.currentPlatformRenderPipelineSettings.msaaSampleCount);
            // Directional shadow option 2 is checked through the HDRP pipeline's directional
            // shadow resolution table at index 1.
            Assert.Equal(1024, m.customQuality.currentPlatformRenderPipelineSettings.hdShadowInitParams.shadowResolutionDirectional[1]);
            // The fog override in the sky and fog volume profile must exist and be inactive.
            Assert.True(m.SkyAndFogProfile.TryGet(out Fog fog) && !fog.active);
            // Leaving also hides the settings window under the menu.
            Assert.False(Interpreter.Resolve("/Canvas/Menu").transform.Find("Settings").gameObject.activeSelf);
        }

        [Fact]
        public void LeavingWithRefusalRestoresThePendingCopyAndTheScreenMode()
        {
            using Session s = OpenSettings();
            // The screen mode and bloom are changed, then the player goes back and chooses Leave
            // instead of Apply.
            s.Run($"click {Panel}/Tabs/Video\nclick {Content}/DisplayMode(Clone)/Right\nset {Custom}/Bloom/Dropdown 4\nclick {Panel}/Back\nclick {Confirm}/Leave");
            // Leave copies the saved settings back over the pending ones.
            Assert.True(Pending.Compare(JsonManager.Access.settingsData));
            Assert.Equal(SettingsData.Video.QualitySelect.Ultra, Pending.video.bloom);
            // Leaving also puts the screen back to exclusive full screen, undoing the mode that
            // was applied at once.
            Assert.Equal(UnityEngine.FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        }

        [Fact]
        public void ResetPutsTheTabBackToItsDefaults()
        {
            using Session s = OpenSettings();
            // Reset is confirmed on the Audio tab after two volumes have been moved.
            s.Run($"click {Panel}/Tabs/Audio\nset {Content}/MasterVolume(Clone)/Slider 10\nset {Content}/HUDVolume(Clone)/Slider 20\n"
                + $"click {Panel}/Reset\nclick {Confirm}/Apply");
            // Both volumes return to the default 0.7.
            Assert.Equal((0.7f, 0.7f), (Pending.audio.masterVolume, Pending.audio.hudVolume));
            // The slider itself shows 70 again, so the widget follows the reset value.
            Assert.Equal(70f, Interpreter.Resolve(Content + "/MasterVolume(Clone)/Slider").GetComponent<UnityEngine.UI.Slider>().value);
        }

        [Fact]
        public void TheNextStartReadsAndAppliesTheSavedSettings()
        {
            using Session s = OpenSettings();
            // The saved settings start equal to the defaults, so every difference after the
            // restart comes from this test.
            Assert.True(JsonManager.Access.settingsData.Compare(JsonManager.Access.defaultSettingsData));
            s.Run($"click {Panel}/Tabs/Game\nclick {Content}/Language(Clone)/Right\nclick {Panel}/Tabs/Audio\nset {Content}/MusicVolume(Clone)/Slider 25\n"
                + $"click {Panel}/Tabs/Controls\nclick {Content}/Pause(Clone)/Key\nkey k\nclick {KeyPanel}/Apply\n"
                + $"click {Panel}/Tabs/Video\nclick {Content}/DisplayMode(Clone)/Right\nclick {Panel}/Back\nclick {Confirm}/Apply");
            // Music volume is set to 1 so that only reading the saved config can bring back 0.25.
            Options.MusicVolume = 1f;
            // A new start begins in the system's language.
            LocalizationSettings.SelectedLocale = null;
            // Starting again on the same data folder has to read config.json and the controls file
            // back.
            Program.Start(s.DataFolder);
            s.Run("frames 3");
            string locale = LocalizationSettings.SelectedLocale.Identifier.Code;
            string label = Text("/Canvas/Menu/Buttons/Settings");
            // The locale is reset before the asserts so that French does not carry over if one
            // fails.
            LocalizationSettings.SelectedLocale = null;
            // "Options" is the French Settings label, read from the menu right after the restart.
            Assert.Equal(("fr", "Options", 0.25f, UnityEngine.FullScreenMode.MaximizedWindow), (locale, label, Options.MusicVolume, Screen.fullScreenMode));
            s.Run($"click /Canvas/Menu/Buttons/Settings\nclick {Panel}/Tabs/Game");
            // The Game tab shows the saved language, and the Controls tab below shows the saved
            // key.
            Assert.Equal("français", Text(Content + "/Language(Clone)/Value"));
            s.Run($"click {Panel}/Tabs/Controls");
            Assert.Equal("K", Text(Content + "/Pause(Clone)/Key"));
        }
    }
}
