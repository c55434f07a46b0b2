// The settings panel (SettingPannelController, its four tabs and the option prefabs each tab
// instantiates), as the "Main menu" scene and the "Game" scene's pause menu hold it, and the
// render pipeline assets and volume profiles that SettingsManager applies the video settings to.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Each option row and the key panel are made with no parent and passed to Make.Prefab, so they
    /// sit outside the scene; the lists given to Tab hold these prefabs, not rows inside Content.
    /// </summary>
    public static class SettingsPanel
    {
        // The rebindable keys of the controls tab: row name, action, binding index in the action.
        private static readonly (string row, string action, int binding)[] Keys =
        {
            ("MoveUp", "CameraTranslation", 1),
            ("MoveDown", "CameraTranslation", 2),
            ("MoveLeft", "CameraTranslation", 3),
            ("MoveRight", "CameraTranslation", 4),
            ("RotateLeft", "RotationWithKey", 1),
            ("RotateRight", "RotationWithKey", 2),
            ("CameraSpeed", "Cameraacceleration", 0),
            ("CameraLock", "Cameralock", 0),
            ("Pause", "PauseAndResume", 0),
            ("Speed0", "GameSpeed0", 0),
            ("Speed1", "GameSpeed1", 0),
            ("Speed2", "GameSpeed2", 0),
            ("Speed3", "GameSpeed3", 0),
            ("Character1", "Selectchar1", 0),
            ("Character2", "Selectchar2", 0),
            ("Character3", "Selectchar3", 0),
            ("CharacterPanel", "PannelChar", 0),
            ("GoalsPanel", "PannelVictory", 0),
            ("InsideOutside", "InOutView", 0),
            ("Overlay", "OverlayInformation", 0),
            ("Screenshot", "TakeScreenshot1", 0),
            ("ProgrammedAction", "ActiveProgrammableAction", 0),
        };

        /// <summary>
        /// Builds the panel under parent, closed; returns its root, which carries the
        /// SettingPannelController. Leaving it closes parent in the main menu (so parent is the
        /// settings window there), and the root in the "Game" scene, where parent carries the pause
        /// menu's UI_OptionPannel. The key and confirm panels open under parent.
        /// </summary>
        public static GameObject Build(Transform parent)
        {
            GameObject root = Make.Ui("SettingsPanel", parent);
            // The root is deactivated before the controller is added, so the controller's Awake
            // and OnEnable wait until the panel first opens, after every field below is set.
            root.SetActive(false);
            SettingPannelController controller = root.AddComponent<SettingPannelController>();
            // The scene is read once, at build time; any active scene not named "Game" counts as
            // the main menu.
            controller.currentScene = SceneManager.GetActiveScene().name == "Game"
                ? SettingPannelController.Scene.Game
                : SettingPannelController.Scene.MainMenu;

            Transform tabs = Make.Ui("Tabs", root.transform).transform;
            Transform body = Make.Ui("Body", root.transform).transform;
            // ScrollView, Viewport and Content nest in that order; linking scroll.content makes
            // scrolling move Content, the one container that all four tabs share.
            ScrollRect scroll = Make.Ui<ScrollRect>("ScrollView", body);
            Transform viewport = Make.Ui("Viewport", scroll.transform).transform;
            RectTransform content = (RectTransform)Make.Ui<VerticalLayoutGroup>("Content", viewport).transform;
            scroll.content = content;

            // The input actions are parsed into a single new asset that every key row below
            // shares, so their bindings stay in one place.
            InputActionAsset inputs = InputActionAsset.FromJson(Resources.Load<TextAsset>("Input/PlayerControls.inputactions").text);
            // The group fields are set through Make.Set because it reaches private serialized
            // fields. A misspelled field name throws MissingMemberException here, not at run time.
            // The tab buttons stand under Tabs in this order: Game, Controls, Video, Audio.
            Make.Set(controller, "gameGroup", Tab("Game", tabs, content, controller, SettingPannelController.Panel.GAME, GameOptions()));
            Make.Set(controller, "controlsGroup", Tab("Controls", tabs, content, controller, SettingPannelController.Panel.CONTROLS, ControlsOptions(inputs)));
            Make.Set(controller, "videoGroup", Tab("Video", tabs, content, controller, SettingPannelController.Panel.VIDEO, VideoOptions()));
            Make.Set(controller, "audioGroup", Tab("Audio", tabs, content, controller, SettingPannelController.Panel.AUDIO, AudioOptions()));
            // This runs only once all four group fields hold their tabs.
            controller.SetSelected();

            // Back and Reset sit directly under the root, after Tabs and Body, so they stay
            // visible whichever tab fills Content.
            Make.Button("Back", root.transform, controller.BackFromOptions);
            Make.Button("Reset", root.transform, controller.ResetOptions);
            return root;
        }

        /// <summary>
        /// Sets the render pipeline assets that the scene's SettingsManager holds (the four quality
        /// tiers and the custom one that renders) and the volume profiles whose effects it switches.
        /// </summary>
        public static void RendererSettings(SettingsManager manager)
        {
            // The tier doubles the scale each step: 0 gives 1, 1 gives 2, 2 gives 4, 3 gives 8.
            // Every field Pipeline derives follows from that scale.
            manager.lowQuality = Pipeline("LowQuality", 0);
            manager.mediumQuality = Pipeline("MediumQuality", 1);
            manager.highQuality = Pipeline("HighQuality", 2);
            manager.ultraQuality = Pipeline("UltraQuality", 3);
            // The custom asset gets the ultra tier's values but is its own instance, so changes
            // made to it leave the ultra asset as it was.
            manager.customQuality = Pipeline("CustomQuality", 3);
            manager.SkyAndFogProfile = Profile("SkyAndFog", ScriptableObject.CreateInstance<Fog>());
            manager.LightingProfile = Profile("Lighting", ScriptableObject.CreateInstance<AmbientOcclusion>(), ScriptableObject.CreateInstance<Bloom>());
            // The chromatic aberration effect is a plain VolumeComponent, told apart only by its
            // name.
            VolumeComponent chromaticAberration = ScriptableObject.CreateInstance<VolumeComponent>();
            chromaticAberration.name = "ChromaticAberration";
            manager.PostProcessingProfile = Profile("PostProcessing", chromaticAberration);
        }

        // A tab button: marks itself selected, tells the controller its panel and fills Content.
        private static UI_GroupOptionBoutton Tab(string name, Transform tabs, Transform content, SettingPannelController controller,
            SettingPannelController.Panel panel, List<GameObject> options)
        {
            UI_GroupOptionBoutton tab = Make.Ui<UI_GroupOptionBoutton>(name, tabs);
            // The background Image and the label are the tab's only graphics. The label's key is
            // "TAB_" plus the upper-cased name, e.g. "Video" gives "TAB_VIDEO" in the "Setting
            // menu" table.
            tab.Background = tab.gameObject.AddComponent<Image>();
            tab.Text = Make.Localized(Make.Text("Label", tab.transform), "Setting menu", "TAB_" + name.ToUpperInvariant());
            tab.Black = Color.black;
            tab.Yellow = Color.yellow;
            tab.Transparent = Color.clear;
            // MasterOption is the row holding every tab button, and Content is the container
            // shared by all tabs.
            tab.MasterOption = tabs;
            tab.Content = content;
            tab.SettingOptions = options;
            // The lambda captures this tab's panel, so each button reports its own panel index as
            // an int.
            tab.OnClickEvent.AddListener(() => controller.ChangeCurrentPanel((int)panel));
            return tab;
        }

        private static List<GameObject> GameOptions()
        {
            return new List<GameObject>
            {
                Arrows<LanguageController>("Language"),
                Arrows<KeyBoardMode>("KeyboardLayout"),
            };
        }

        private static List<GameObject> ControlsOptions(InputActionAsset inputs)
        {
            // A single key panel serves all 22 rows. Each row stores the prefab's GameObject, and
            // Box gives the panel its Key, Apply and Cancel buttons.
            KeyPanelController keyPanel = Make.Prefab(Make.Ui<KeyPanelController>("KeyPanel", null));
            keyPanel.keyButton = Box("Key", keyPanel.transform);
            keyPanel.applyButton = Box("Apply", keyPanel.transform);
            keyPanel.cancelButton = Box("Cancel", keyPanel.transform);

            List<GameObject> rows = new List<GameObject>();
            foreach (var (row, action, binding) in Keys)
            {
                KeyController key = Make.Prefab(Make.Ui<KeyController>(row, null));
                key.inputs = inputs;
                // Action map 0 is the first map of the asset. The binding index comes from Keys;
                // for example, MoveLeft edits binding 3 of CameraTranslation.
                key.actionsMapsIndex = 0;
                key.actionName = action;
                key.indexBinding = binding;
                key.keyPanel = keyPanel.gameObject;
                key.keyButton = Make.Button("Key", key.transform);
                // The cast holds because Make.Text always creates a TextMeshProUGUI.
                key.keyText = (TextMeshProUGUI)Make.Text("Text", key.keyButton.transform);
                key.altButton = Make.Button("Alt", key.transform);
                key.altText = (TextMeshProUGUI)Make.Text("Text", key.altButton.transform);
                rows.Add(key.gameObject);
            }
            return rows;
        }

        private static List<GameObject> VideoOptions()
        {
            MonitorResolution resolution = Make.Prefab(Make.Ui<MonitorResolution>("Resolution", null));
            // This dropdown and the screen resolution one start with no options.
            Dropdown("Dropdown", resolution.transform);

            UI_SettingOption_ChangeResolution screenResolution = Make.Prefab(Make.Ui<UI_SettingOption_ChangeResolution>("ScreenResolution", null));
            screenResolution.Text = Make.Text("Label", screenResolution.transform);
            screenResolution.dropdown = Dropdown("Dropdown", screenResolution.transform);

            // V-Sync hides the frame cap row while it is on.
            VSyncFPSOption framerate = Make.Prefab(Make.Ui<VSyncFPSOption>("Framerate", null));
            framerate.vsync = Make.Ui<VSyncOption>("VSync", framerate.transform);
            Toggle(framerate.vsync.transform);
            FPSOption fps = Make.Ui<FPSOption>("FPS", framerate.transform);
            // Option indices follow this order: index 0 is "30" and index 6 is "240".
            fps.fpsDropDown = Dropdown("Dropdown", fps.transform, "30", "60", "75", "120", "144", "165", "240");
            // The FPS row is stored as a GameObject, the object that gets hidden.
            framerate.fps = fps.gameObject;

            // The preset and, in its custom tab, each effect it sets.
            QualitySelection quality = Make.Prefab(Make.Ui<QualitySelection>("Quality", null));
            quality.qualityDropDown = Dropdown("Dropdown", quality.transform);
            Transform custom = Make.Ui("Custom", quality.transform).transform;
            quality.customTab = custom.gameObject;
            // custom.Find returns the first child of that name, so each effect row must have a
            // name unique under Custom. That lets each row's dropdown be created under the object
            // made on the same line.
            Make.Ui<AmbientOcclusionOption>("AmbientOcclusion", custom).dropDown = Dropdown("Dropdown", custom.Find("AmbientOcclusion"));
            Make.Ui<DirectionalShadowOption>("DirectionalShadow", custom).dropDown = Dropdown("Dropdown", custom.Find("DirectionalShadow"));
            Make.Ui<PunctualShadowOption>("PunctualShadow", custom).dropDown = Dropdown("Dropdown", custom.Find("PunctualShadow"));
            Make.Ui<AreaShadowOption>("AreaShadow", custom).dropDown = Dropdown("Dropdown", custom.Find("AreaShadow"));
            Make.Ui<FogOption>("Fog", custom).dropDown = Dropdown("Dropdown", custom.Find("Fog"));
            Make.Ui<BloomOption>("Bloom", custom).dropDown = Dropdown("Dropdown", custom.Find("Bloom"));
            Make.Ui<SSGIOption>("SSGI", custom).dropDown = Dropdown("Dropdown", custom.Find("SSGI"));
            // The order runs from most samples to none: index 0 shows "MSAA 8x" and index 3 shows
            // "None". Pipeline's tier order is the reverse of this.
            Make.Ui<MSAAOption>("MSAA", custom).dropDown = Dropdown("Dropdown", custom.Find("MSAA"), "MSAA 8x", "MSAA 4x", "MSAA 2x", "None");
            // Chromatic aberration is on or off, so it gets a check box instead of a dropdown.
            Toggle(Make.Ui<ChromaticAberration>("ChromaticAberration", custom).transform);

            // The display mode row is created last but listed first. The tab receives the rows in
            // this list's order.
            return new List<GameObject>
            {
                Arrows<FullScreenMode>("DisplayMode"),
                resolution.gameObject,
                screenResolution.gameObject,
                framerate.gameObject,
                quality.gameObject,
            };
        }

        private static List<GameObject> AudioOptions()
        {
            List<GameObject> rows = new List<GameObject>();
            // There is one row per VolumeType value, named after the value followed by "Volume".
            // Adding an enum value adds a row with no change here.
            foreach (VolumeSlider.VolumeType type in System.Enum.GetValues(typeof(VolumeSlider.VolumeType)))
            {
                VolumeSlider volume = Make.Prefab(Make.Ui<VolumeSlider>(type + "Volume", null));
                volume.volumeType = type;
                // The slider's minimum stays at its default of 0, so volumes range from 0 to 100.
                Make.Ui<Slider>("Slider", volume.transform).maxValue = 100f;
                rows.Add(volume.gameObject);
            }
            return rows;
        }

        // A row of left/right arrows around the chosen option's name.
        private static GameObject Arrows<T>(string name) where T : LeftRightAbstract
        {
            T option = Make.Prefab(Make.Ui<T>(name, null));
            // The arrow controller lives on the same object as the option it steps through. Its
            // children stand in the order Left, Value, Right.
            LeftRightController arrows = option.gameObject.AddComponent<LeftRightController>();
            Make.Button("Left", option.transform, arrows.OnLeft);
            arrows.Text = Make.Text("Value", option.transform);
            Make.Button("Right", option.transform, arrows.OnRight);
            return option.gameObject;
        }

        private static TMP_Dropdown Dropdown(string name, Transform parent, params string[] options)
        {
            TMP_Dropdown dropdown = Make.Ui<TMP_Dropdown>(name, parent);
            dropdown.captionText = Make.Text("Label", dropdown.transform);
            // With no options passed, the list is empty. An option's index is its position in
            // options.
            dropdown.AddOptions(new List<string>(options));
            return dropdown;
        }

        // The check box that a ToggleAbstract on parent finds: a click flips it, the checkmark shows it.
        private static ToggleController Toggle(Transform parent)
        {
            ToggleController toggle = Make.Ui<ToggleController>("Toggle", parent);
            // The background is on the toggle object itself; the checkmark is a child Image kept
            // as Symbol.
            toggle.background = toggle.gameObject.AddComponent<Image>();
            toggle.Symbol = Make.Ui<Image>("Checkmark", toggle.transform);
            return toggle;
        }

        private static BouttonEventBox Box(string name, Transform parent)
        {
            BouttonEventBox box = Make.Ui<BouttonEventBox>(name, parent);
            // Background and Text are set by name through Make.Set, because it reaches private
            // members and the setters of properties. The caption shows the box's name, e.g.
            // "Apply".
            Make.Set(box, "Background", box.gameObject.AddComponent<Image>());
            Make.Set(box, "Text", Make.Text("Text", box.transform, name));
            box.Black = Color.black;
            box.Yellow = Color.yellow;
            return box;
        }

        // A quality tier's pipeline asset; higher tiers give larger shadow maps, budgets and sample counts.
        private static HDRenderPipelineAsset Pipeline(string name, int tier)
        {
            // For example, tier 3 gives a scale of 8: directional shadow levels of 2048, 4096 and
            // 8192, 16 AO steps, 4 AO directions, a fog budget of 1 and MSAASamples 8. Tier 0
            // gives 256, 512 and 1024, 2 steps, 1 direction, a budget of 0.125 and 1 sample.
            int scale = 1 << tier;
            HDRenderPipelineAsset asset = ScriptableObject.CreateInstance<HDRenderPipelineAsset>();
            asset.name = name;
            // The whole settings struct goes into the asset's private serialized field. Members
            // not named here keep the struct's default values.
            Make.Set(asset, "m_RenderPipelineSettings", new RenderPipelineSettings
            {
                hdShadowInitParams = new HDShadowInitParameters
                {
                    shadowResolutionDirectional = new IntScalableSetting(new[] { 256 * scale, 512 * scale, 1024 * scale }),
                    shadowResolutionPunctual = new IntScalableSetting(new[] { 128 * scale, 256 * scale, 512 * scale }),
                    shadowResolutionArea = new IntScalableSetting(new[] { 128 * scale, 256 * scale, 512 * scale }),
                },
                lightingQualitySettings = new GlobalLightingQualitySettings
                {
                    AOStepCount = Three(2 * scale),
                    AOFullRes = Three(tier >= 2),
                    AOMaximumRadiusPixels = Three(16 * scale),
                    AOBilateralUpsample = Three(tier >= 1),
                    AODirectionCount = Three(1 + tier),
                    Fog_Budget = Three(0.125f * scale),
                    SSGIRaySteps = Three(16 * scale),
                    SSGIDenoise = Three(true),
                    SSGIHalfResDenoise = Three(tier < 2),
                    SSGIDenoiserRadius = Three(0.25f * scale),
                    SSGISecondDenoise = Three(tier >= 2),
                    SSRMaxRaySteps = Three(16 * scale),
                },
                postProcessQualitySettings = new GlobalPostProcessingQualitySettings
                {
                    BloomRes = Three(tier >= 2 ? BloomResolution.Half : BloomResolution.Quarter),
                    BloomHighQualityFiltering = Three(tier >= 2),
                    BloomHighQualityPrefiltering = Three(tier >= 3),
                },
                msaaSampleCount = (MSAASamples)scale,
            });
            return asset;
        }

        /// <summary>
        /// The same value fills all three levels of a scalable setting, so whichever level a camera
        /// or light picks gives the tier's value.
        /// </summary>
        private static T[] Three<T>(T value)
        {
            return new[] { value, value, value };
        }

        private static VolumeProfile Profile(string name, params VolumeComponent[] components)
        {
            VolumeProfile profile = ScriptableObject.CreateInstance<VolumeProfile>();
            profile.name = name;
            // Components are added in the order they are passed; Lighting holds ambient occlusion
            // first, then bloom.
            profile.components.AddRange(components);
            return profile;
        }
    }
}
