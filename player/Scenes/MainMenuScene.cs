// The "Main menu" scene, built in code as the scene file would hold it: the managers that live from
// the menu on, the menu canvas with its panels (consent, difficulty, crew pick, saves, settings),
// the Twitch options, the links, and the prefabs that the menu's code instantiates.
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Build creates each panel or prefab through one private helper and wires what it returns to
    /// the menu's buttons; the difficulty, crew, saves and settings panels are created hidden, and
    /// only button listeners show them.
    /// </summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            // Managers: each on its own root object; those that live on set dontDestroyOnLoad, and
            // their copies in a later visit of the menu destroy themselves (Singleton.Awake).
            Manager<JsonManager>();
            // DataManager gets the new-game defaults here: difficulty level 1, the crew designs
            // from CrewDesigns, and the yes/no popup prefab it hands out later.
            DataManager data = Manager<DataManager>();
            data.version = "1.0";
            data.IsNewGame = true;
            data.CurrentDifficultyLvl = 1;
            data.CharData = CrewDesigns.CharData();
            data.confirmPanelPrefab = ConfirmPanelPrefab();
            SettingsManager settings = Manager<SettingsManager>();
            SettingsPanel.RendererSettings(settings);
            Manager<LocalizationManager>();
            Manager<EquilibrageManager>();
            Manager<ProfileManager>();
            TwitchManager twitch = Manager<TwitchManager>();
            // The Twitch intro texts are set by field name as a string, so the compiler does not
            // check these names against TwitchManager's fields.
            Make.Set(twitch, "TwitchIntroTitle", new LocalizedString("MainUI", "TWITCH_INTRO_TITLE"));
            Make.Set(twitch, "TwitchIntroDescription", new LocalizedString("MainUI", "TWITCH_INTRO_DESCRIPTION"));
            Make.Set(twitch, "TwitchIntroBtn", new LocalizedString("MainUI", "TWITCH_INTRO_BUTTON"));
            Manager<MELRONIA.BanksManager>();
            InputManager input = Manager<InputManager>();
            // GetMask sets one bit per named layer; left clicks and right clicks inside test
            // Default and Terrain, while right clicks outside also test Roof.
            input.leftClick = LayerMask.GetMask("Default", "Terrain");
            input.RightClickMaskIN = LayerMask.GetMask("Default", "Terrain");
            input.RightClickMaskOUT = LayerMask.GetMask("Default", "Terrain", "Roof");

            // The camera and the light are plain scene objects, made anew on every visit; only the
            // light is handed to a manager.
            Make.Object<Camera>("Main Camera").tag = "MainCamera";
            settings.directionalLight = Make.Object<Light>("Directional Light");

            // The menu's own objects.
            IconeManager icons = Make.Object<IconeManager>("IconeManager");
            // The menu's icon list holds only the skill icons, one per SKILL value in the order
            // Enum.GetValues returns them, loaded from "Icons/ICON_SKILL_" plus the value's name;
            // Resources.Load gives null for a missing sprite, and that null stays in the list at
            // that value's place.
            Make.Set(icons, "Icones", System.Enum.GetValues(typeof(SKILL)).Cast<SKILL>().Select(s => Resources.Load<Sprite>("Icons/ICON_SKILL_" + s)).ToList());
            MainMenuManager mainMenu = Make.Object<MainMenuManager>("MainMenuManager");
            PlayFabLogin playFab = Make.Object<PlayFabLogin>("PlayFabLogin");

            Canvas canvas = Make.Canvas();
            canvas.gameObject.AddComponent<CanvasScaler>();
            // Menu is the parent of every panel below, and MainMenuManager receives it both as the
            // menu canvas object and as the parent panel.
            Transform menu = Make.Ui("Menu", canvas.transform).transform;
            mainMenu.MenuCanva = menu.gameObject;
            Make.Set(mainMenu, "ParentPannel", menu);
            Make.Set(mainMenu, "Title", Make.Text("Title", menu));

            // The menu's buttons; PlayFabLogin shows them once the privacy policy is accepted.
            Transform buttons = Make.Ui("Buttons", menu).transform;
            playFab.Menu = buttons.gameObject;
            // Label adds a localized "Label" child and returns the same button, so a button can be
            // made and captioned in one line.
            Label(Make.Button("NewGame", buttons, mainMenu.NewGame), "MENU_NEW_GAME");
            // Continue and Load are made without listeners; they get them further down, once the
            // saves panel and its LoadManager exist.
            Button continueButton = Label(Make.Button("Continue", buttons), "MENU_CONTINUE");
            Button loadButton = Label(Make.Button("Load", buttons), "MENU_LOAD");
            Make.Set(mainMenu, "continueButton", continueButton.gameObject);
            Make.Set(mainMenu, "loadButton", loadButton.gameObject);
            // Survivors and Settings also get their listeners further down, after the panels they
            // open are built.
            Button survivorsButton = Label(Make.Button("Survivors", buttons), "MENU_SURVIVORS");
            Button settingsButton = Label(Make.Button("Settings", buttons), "MENU_SETTINGS");
            Label(Make.Button("Credits", buttons, mainMenu.OpenCredits), "MENU_CREDITS");
            Label(Make.Button("Exit", buttons, mainMenu.Exit), "MENU_EXIT");
            // These link buttons get no Label child, so they carry no caption text.
            Make.Button("Discord", buttons, mainMenu.OpenDiscord);
            Make.Button("Steam", buttons, mainMenu.OpenSteam);
            Make.Button("WebSite", buttons, mainMenu.OpenWebSiteDrarilia);
            Make.Button("ReportBug", buttons, mainMenu.OpenReportBug);
            Make.Button("TwitchDoc", buttons, mainMenu.OpenTwitchDoc);
            UI_Open_Bug_report_board bugBoard = Make.Ui<UI_Open_Bug_report_board>("BugBoard", buttons);
            // The board's Background is an Image on the board object itself, while its Sprite is a
            // separate child image.
            bugBoard.Background = bugBoard.gameObject.AddComponent<Image>();
            bugBoard.Sprite = Make.Ui<Image>("Icon", bugBoard.transform);
            Toggle skipTutorial = Make.Ui<Toggle>("SkipTutorial", buttons);
            // Each change of the toggle passes its new on/off value to SkipTutoriel.
            skipTutorial.onValueChanged.AddListener(mainMenu.SkipTutoriel);
            Text("Label", skipTutorial.transform, "MENU_SKIP_TUTORIAL");
            Text("News", buttons, "MENU_NEWS").gameObject.AddComponent<LinkOpener>();
            // The Twitch options are placed in the same button column, so they appear and
            // disappear with the buttons that PlayFabLogin shows.
            TwitchOptions(buttons);

            // The privacy consent, shown until it is accepted; on the first run accepting also
            // launches the first game.
            GameObject blur = Make.Ui("Blur", menu);
            // Blur is created after Buttons, so it is drawn above them, and an Image is a raycast
            // target by default, so while it is shown it also catches clicks aimed at the buttons
            // behind it.
            blur.AddComponent<Image>();
            playFab.Blur = blur;
            // Consent is created after Blur, so it is drawn above it and stays clickable.
            Transform consent = Make.Ui("Consent", menu).transform;
            playFab.Analytics = consent.gameObject;
            Text("Text", consent, "MENU_CONSENT").gameObject.AddComponent<LinkOpener>();
            Button accept = Label(Make.Button("Accept", consent, playFab.AcceptConsent), "MENU_ACCEPT");
            // The launch listener is added after the one given to Make.Button, so the click first
            // accepts the consent and only then may start a new game.
            accept.onClick.AddListener(mainMenu.LaunchGameIfNewGame);

            // The difficulty panel is built hidden, and no button in this method shows it;
            // MainMenuManager receives it through this field.
            Make.Set(mainMenu, "DifficultyPannel", DifficultyPanel(menu));

            GameObject survivors = SurvivorsPanel(menu);
            // The lambda captures the survivors panel, so each click shows it again after the
            // panel's own Back button has hidden it.
            survivorsButton.onClick.AddListener(() => survivors.SetActive(true));

            LoadManager loadManager = LoadPanel(menu);
            // Continue loads the last played save directly, while Load only shows the saves panel.
            continueButton.onClick.AddListener(loadManager.LoadLastPlayed);
            loadButton.onClick.AddListener(() => loadManager.gameObject.SetActive(true));

            // The settings window, which leaving the settings panel closes.
            GameObject settingsWindow = Make.Ui("Settings", menu);
            // The window starts hidden while its inner settings panel is made active, so showing
            // the window alone is enough to display the settings.
            settingsWindow.SetActive(false);
            GameObject settingsPanel = SettingsPanel.Build(settingsWindow.transform);
            settingsPanel.SetActive(true);
            settingsButton.onClick.AddListener(() => settingsWindow.SetActive(true));
            Make.Set(mainMenu, "GameObjectSetting", settingsWindow);
            // The controller is read from the object SettingsPanel.Build returned, and
            // MainMenuManager gets both it and the window.
            Make.Set(mainMenu, "settingPannel", settingsPanel.GetComponent<SettingPannelController>());

            // The bubble is created under the canvas after Menu, so it draws above every menu
            // panel.
            InfoBubble(canvas.transform);
        }

        /// <summary>A manager on its own root object, kept across scenes.</summary>
        private static T Manager<T>() where T : Singleton<T>
        {
            T manager = Make.Object<T>(typeof(T).Name);
            manager.dontDestroyOnLoad = true;
            return manager;
        }

        /// <summary>A text of the menu's table (MainUI) in the current language.</summary>
        private static string Text(string key)
        {
            return LocalizationManager.Translate("MainUI", key);
        }

        /// <summary>A label of the menu's table (MainUI), kept in the selected language.</summary>
        private static TMP_Text Text(string name, Transform parent, string key)
        {
            return Make.Localized(Make.Text(name, parent), "MainUI", key);
        }

        private static Button Label(Button button, string key)
        {
            Text("Label", button.transform, key);
            return button;
        }

        /// <summary>Twitch mode's on/off switch and the sub-goal slider that its second button shows.</summary>
        private static void TwitchOptions(Transform parent)
        {
            BouttonTwitchToggle toggle = Make.Ui<BouttonTwitchToggle>("TwitchToggle", parent);
            Text("Label", toggle.transform, "MENU_TWITCH_MODE");
            // Each list receives exactly one object, so On[0] below is the "On" child.
            toggle.On.Add(Make.Ui("On", toggle.transform));
            toggle.Off.Add(Make.Ui("Off", toggle.transform));
            // The streamer's channel, shown with stream mode on: entering it joins the chat.
            TMP_InputField channel = Make.Ui<TMP_InputField>("Channel", toggle.On[0].transform);
            channel.onValueChanged.AddListener(toggle.RefreshInputField);

            TwitchSetSubController sub = Make.Ui<TwitchSetSubController>("TwitchSubGoal", parent);
            sub.InitialText = Text("Label", sub.transform, "MENU_TWITCH_SUB_GOAL").gameObject;
            Slider slider = Make.Ui<Slider>("Slider", sub.transform);
            // The order matters: a Slider starts with range 0 to 1 and clamps every value it is
            // given, so setting value 5 before maxValue 20 would leave it at 1.
            slider.minValue = 1;
            slider.maxValue = 20;
            slider.value = 5;
            // The manager lives on from the first visit of the menu, so the slider reaches it
            // through Access rather than this visit's copy.
            slider.onValueChanged.AddListener(v => Singleton<TwitchManager>.Access.RefreshSubGoal(v));
            sub.Slider = slider.gameObject;
            sub.Slider.SetActive(false);
        }

        /// <summary>The difficulty choice: one button per difficulty from its prefab, launch and back.</summary>
        private static UI_Difficulty_pannel DifficultyPanel(Transform menu)
        {
            UI_Difficulty_pannel panel = Make.Ui<UI_Difficulty_pannel>("DifficultyPanel", menu);
            Transform choices = Make.Ui("Choices", panel.transform).transform;
            // MasterButton is the Choices object, under which the difficulty buttons are placed,
            // and PrefabButton is the detached prefab they are copied from.
            Make.Set(panel, "MasterButton", choices);
            Make.Set(panel, "PrefabButton", DifficultyButtonPrefab().gameObject);
            Label(Make.Button("Launch", panel.transform, panel.LaunchGame), "MENU_LAUNCH");
            Label(Make.Button("Back", panel.transform, panel.Back), "MENU_BACK");
            panel.gameObject.SetActive(false);
            return panel;
        }

        private static UI_Button_Difficulty_Selection DifficultyButtonPrefab()
        {
            // The button is made with no parent and then passed to Make.Prefab, whose result is
            // what gets returned.
            UI_Button_Difficulty_Selection button = Make.Ui<UI_Button_Difficulty_Selection>("Difficulty", null);
            button.gameObject.AddComponent<Image>();
            Make.Set(button, "Text", Make.Text("Label", button.transform));
            // Symbol1 to Symbol3 go into the list in that order.
            Make.Set(button, "Symbol", Enumerable.Range(1, 3).Select(i => Make.Ui<Image>("Symbol" + i, button.transform)).ToList());
            Make.Set(button, "CustomOutlines", new List<GameObject> { Make.Ui("Outline", button.transform) });
            // The colour is read from EquilibrageManager while the prefab is built;
            // DifficultyPanel runs after Build has created that manager.
            Make.Set(button, "Yellow", EquilibrageManager.GetColor(COLOR.JAUNE_CITRON));
            Make.Set(button, "CadnaLocked", Resources.Load<Sprite>("UI/Padlock"));
            Make.Set(button, "skull", Resources.Load<Sprite>("UI/Skull"));
            Make.Set(button, "Discovery", new LocalizedString("MainUI", "DIFFICULTY_DISCOVERY"));
            Make.Set(button, "Normal", new LocalizedString("MainUI", "DIFFICULTY_NORMAL"));
            Make.Set(button, "Hardcore", new LocalizedString("MainUI", "DIFFICULTY_HARDCORE"));
            Make.Set(button, "LockedStateNormal", new LocalizedString("MainUI", "DIFFICULTY_LOCKED_NORMAL"));
            Make.Set(button, "LockedStateHardcore", new LocalizedString("MainUI", "DIFFICULTY_LOCKED_HARDCORE"));
            return Make.Prefab(button);
        }

        /// <summary>The crew pick: three portrait slots, one button per crew design, start and back.</summary>
        private static GameObject SurvivorsPanel(Transform menu)
        {
            UIStep2 step = Make.Ui<UIStep2>("Survivors", menu);
            // Slot1 to Slot3 are added to Portraits in that order.
            for (int i = 1; i <= 3; i++)
            {
                step.Portraits.Add(PortraitSlot("Slot" + i, step.transform));
            }
            UIStep2SelectionButton selection = Make.Ui<UIStep2SelectionButton>("Choices", step.transform);
            selection.PortraitPrefab = SurvivorButtonPrefab().gameObject;
            step.Selection = selection;
            Label(Make.Button("Start", step.transform, step.StartGame), "MENU_START");
            // Back only hides the panel, and the Survivors button shows it again.
            Label(Make.Button("Back", step.transform, () => step.gameObject.SetActive(false)), "MENU_BACK");
            step.gameObject.SetActive(false);
            return step.gameObject;
        }

        private static UIStep2Portrait PortraitSlot(string name, Transform parent)
        {
            UIStep2Portrait slot = Make.Ui<UIStep2Portrait>(name, parent);
            slot.Portrait = Make.Ui<Image>("Portrait", slot.transform);
            // The default name and title are translated once, when the slot is built.
            slot.Name = Make.Text("Name", slot.transform, Text("RANDOM"));
            slot.Title = Make.Text("Title", slot.transform, Text("SURVIVOR"));
            slot.Skill = Make.Ui("Skill", slot.transform).transform;
            slot.Skill1 = Make.Ui<Image>("Skill1", slot.Skill);
            slot.Skill1Text = Make.Text("Skill1Text", slot.Skill);
            slot.Skill2 = Make.Ui<Image>("Skill2", slot.Skill);
            slot.Skill2Text = Make.Text("Skill2Text", slot.Skill);
            slot.Random = Make.Ui("Random", slot.transform).transform;
            // With the portrait and skills hidden and Random left active, an empty slot shows its
            // random state and the default texts.
            slot.Portrait.gameObject.SetActive(false);
            slot.Skill.gameObject.SetActive(false);
            return slot;
        }

        /// <summary>A crew design's button: a selectable menu button whose sixth image is the portrait.</summary>
        private static UI_Menu_BTN_Controller SurvivorButtonPrefab()
        {
            UI_Menu_BTN_Controller button = Make.Ui<UI_Menu_BTN_Controller>("Survivor", null);
            button.gameObject.AddComponent<Image>();
            Transform parent = button.transform;
            // Each part is created under the previous one, so they nest as Frame, Background,
            // Border, Shadow, Picture; counting the button's own Image as the first, Picture is
            // the sixth image.
            foreach (string part in new[] { "Frame", "Background", "Border", "Shadow", "Picture" })
            {
                parent = Make.Ui<Image>(part, parent).transform;
            }
            button.ActiveSelection = true;
            return Make.Prefab(button);
        }

        /// <summary>The saves panel: rows of LoadPrefab under a scrolled list, and a close button.</summary>
        private static LoadManager LoadPanel(Transform menu)
        {
            GameObject panel = Make.Ui("LoadPanel", menu);
            // The panel is hidden before LoadManager is added, and Unity does not call Awake on a
            // component of an inactive object, so LoadManager first wakes when the Load button
            // shows the panel.
            panel.SetActive(false);
            LoadManager manager = panel.AddComponent<LoadManager>();
            // The chain is Scroll, then Viewport, then Content, and the save rows are spawned
            // under Content.
            Transform content = Make.Ui("Content", Make.Ui("Viewport", Make.Ui<ScrollRect>("Scroll", panel.transform).transform).transform).transform;
            manager.spawnTransform = content;
            manager.loadPrefab = LoadRowPrefab().gameObject;
            Label(Make.Button("Close", panel.transform, () => panel.SetActive(false)), "MENU_BACK");
            return manager;
        }

        private static LoadPrefab LoadRowPrefab()
        {
            LoadPrefab row = Make.Ui<LoadPrefab>("Save", null);
            // Make.Text returns a TMP_Text, and each cast to TextMeshProUGUI throws
            // InvalidCastException if the object made is not UI text.
            row._saveNameDesc = (TextMeshProUGUI)Make.Text("Name", row.transform);
            row._timePlayedDesc = (TextMeshProUGUI)Make.Text("PlayTime", row.transform);
            row._lastPlayedDesc = (TextMeshProUGUI)Make.Text("Date", row.transform);
            row._versionDesc = (TextMeshProUGUI)Make.Text("Version", row.transform);
            // The Load and Delete buttons get no listeners here; the row only keeps references to
            // them.
            row.mainButton = Label(Make.Button("Load", row.transform), "MENU_LOAD");
            row.deleteButton = Label(Make.Button("Delete", row.transform), "MENU_DELETE");
            return Make.Prefab(row);
        }

        /// <summary>The yes/no popup (ConfirmPanelController) that DataManager hands out.</summary>
        private static GameObject ConfirmPanelPrefab()
        {
            ConfirmPanelController panel = Make.Ui<ConfirmPanelController>("ConfirmPanel", null);
            Make.Set(panel, "titleText", (TextMeshProUGUI)Make.Text("Title", panel.transform));
            Make.Set(panel, "descriptionText", (TextMeshProUGUI)Make.Text("Description", panel.transform));
            TMP_Text countDown = Make.Text("CountDown", panel.transform);
            // The countdown text is hidden from the start.
            countDown.gameObject.SetActive(false);
            Make.Set(panel, "countDownText", (TextMeshProUGUI)countDown);
            BouttonEventBox apply = EventButton("Apply", panel.transform);
            BouttonEventBox cancel = EventButton("Cancel", panel.transform);
            Make.Set(panel, "applyButton", apply);
            Make.Set(panel, "cancelButton", cancel);
            BouttonEventBox leave = EventButton("Leave", panel.transform);
            // Leave's caption is read back from the button's "Text" field and localized, while the
            // Apply and Cancel captions are passed on unlocalized as the popup's first and second
            // button texts.
            Make.Localized((TMP_Text)Make.Get(leave, "Text"), "MainUI", "CONFIRM_PANEL_LEAVE");
            Make.Set(panel, "leaveButton", leave);
            Make.Set(panel, "firstButtonText", Make.Get(apply, "Text"));
            Make.Set(panel, "secondButtonText", Make.Get(cancel, "Text"));
            return Make.Prefab(panel).gameObject;
        }

        private static BouttonEventBox EventButton(string name, Transform parent)
        {
            BouttonEventBox button = Make.Ui<BouttonEventBox>(name, parent);
            // Background and Text are stored in the button's fields, which ConfirmPanelPrefab
            // later reads back through Make.Get.
            Make.Set(button, "Background", button.gameObject.AddComponent<Image>());
            Make.Set(button, "Text", Make.Text("Label", button.transform));
            return button;
        }

        /// <summary>The tooltip bubble (InfoBulleV2) that the menu's help-bubble buttons close on click.</summary>
        private static void InfoBubble(Transform canvas)
        {
            InfoBulleV2 bubble = Make.Ui<InfoBulleV2>("InfoBulle", canvas);
            bubble.gameObject.AddComponent<VerticalLayoutGroup>();
            // The cast works because UI objects carry a RectTransform, and the bubble's text lines
            // go under the "Lines" child.
            bubble._verticalLayoutRecTransf = (RectTransform)bubble.transform;
            bubble.VerticalLayout = Make.Ui("Lines", bubble.transform).transform;
        }
    }
}
