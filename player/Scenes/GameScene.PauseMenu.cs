// The "Game" scene's pause menu: the UI_OptionPannel prefab that PannelManager opens on Escape
// (under the canvas), with its buttons, the save panel (SaveManager: a name field and the saves to
// overwrite), the load panel (LoadManager) and the settings panel.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>
        /// Builds the pause menu as one detached prefab: a title, eight buttons in a column, then
        /// the save, load and settings panels as children of the menu. The result goes to
        /// Pannels.OptionPannel, so Pannels must already exist, which means BuildHud has to run
        /// first.
        /// </summary>
        public static void BuildPauseMenu()
        {
            // A null parent keeps the menu out of the scene's canvas. Make.Prefab at the end of
            // the method turns it into the stored template.
            UI_OptionPannel menu = Make.Ui<UI_OptionPannel>("OptionPannel", null);
            menu.gameObject.AddComponent<Image>();
            // Labels here are plain strings that LocalizationManager.Translate returns once, while
            // the menu is built. This differs from the LocalizedString tooltips used on the HUD.
            menu.MainMenu = Make.Text("Title", menu.transform, LocalizationManager.Translate("MainUI", "PAUSE_TITLE")).gameObject;
            menu.MasterOptions = Make.Ui("Buttons", menu.transform);
            // All eight buttons hang under MasterOptions, so turning that one object off hides the
            // whole column at once.
            Transform buttons = menu.MasterOptions.transform;
            menu.Resume = OptionButton("Resume", buttons, "PAUSE_RESUME");
            menu.saveButton = OptionButton("Save", buttons, "PAUSE_SAVE");
            menu.saveAsButton = OptionButton("SaveAs", buttons, "PAUSE_SAVE_AS");
            menu.loadButton = OptionButton("Load", buttons, "PAUSE_LOAD");
            menu.Setting = OptionButton("Settings", buttons, "PAUSE_SETTINGS");
            menu.RestartMission = OptionButton("Restart", buttons, "PAUSE_RESTART");
            menu.EndMission = OptionButton("EndMission", buttons, "PAUSE_END_MISSION");
            menu.exitButton = OptionButton("Quit", buttons, "PAUSE_QUIT");

            // The sub-panels are children of the menu, so they travel inside the same prefab. The
            // save and load panels are switched off in their builders.
            menu.savePanel = SavePanel(menu.transform);
            menu.loadPanel = GameLoadPanel(menu.transform);
            menu.OptionPannel = SettingsPanel.Build(menu.transform);
            Pannels.OptionPannel = Make.Prefab(menu).gameObject;
        }

        /// <summary>A pause-menu button (UI_PannelOptionButton): the menu wires its click when it opens.</summary>
        private static UI_PannelOptionButton OptionButton(string name, Transform parent, string key)
        {
            // Each button is stored in its own field of UI_OptionPannel, and that field is how the
            // menu tells the buttons apart. The name and key only set the object's name and its
            // label.
            UI_PannelOptionButton button = Make.Ui<UI_PannelOptionButton>(name, parent);
            button.Background = button.gameObject.AddComponent<Image>();
            button.Text = Make.Text("Label", button.transform, LocalizationManager.Translate("MainUI", key));
            button.Black = Color.black;
            button.Yellow = Color.yellow;
            button.Transparent = Color.clear;
            return button;
        }

        /// <summary>Scroll/Viewport/Content under the panel: the rows' confirm popups open six levels above a row, on the canvas.</summary>
        private static Transform SaveList(GameObject panel)
        {
            // Walking up from a row gives Content (1), Viewport (2), Scroll (3), the panel (4),
            // the menu (5) and its parent (6). That parent is the canvas once the menu is placed
            // there. Adding or removing a level here moves where those popups land.
            Transform scroll = Make.Ui<ScrollRect>("Scroll", panel.transform).transform;
            return Make.Ui("Content", Make.Ui("Viewport", scroll).transform).transform;
        }

        /// <summary>"Save as": a name field and its save button, the saves (each overwrites itself when clicked), a back button.</summary>
        private static GameObject SavePanel(Transform menu)
        {
            GameObject panel = Make.Ui("SavePanel", menu);
            // The panel starts hidden. Its Back button only hides it again, and nothing in this
            // method shows it.
            panel.SetActive(false);
            SaveManager manager = panel.AddComponent<SaveManager>();
            manager.spawnTransform = SaveList(panel);
            // The input field's textComponent points at its "Text" child; that child is where
            // typed text is drawn.
            manager.inputText = Make.Ui<TMP_InputField>("Name", panel.transform);
            manager.inputText.textComponent = Make.Text("Text", manager.inputText.transform);
            Make.Text("Placeholder", manager.inputText.transform, LocalizationManager.Translate("MainUI", "SAVE_PANEL_NAME"));
            // The Save button calls the manager's OnClickSave directly. The label is a child text
            // of the returned button.
            Make.Text("Label", Make.Button("Save", panel.transform, manager.OnClickSave).transform, LocalizationManager.Translate("MainUI", "SAVE_PANEL_SAVE"));
            Make.Text("Label", Make.Button("Back", panel.transform, () => panel.SetActive(false)).transform, LocalizationManager.Translate("MainUI", "MENU_BACK"));

            // The row is built without a parent and stored as savePrefab for SaveManager to copy
            // into the list's Content. Each description text is cast to TextMeshProUGUI, so the
            // cast throws if Make.Text returns any other text type.
            SavePrefab row = Make.Ui<SavePrefab>("Save", null);
            row._saveNameDesc = (TextMeshProUGUI)Make.Text("Name", row.transform);
            row._timePlayedDesc = (TextMeshProUGUI)Make.Text("PlayTime", row.transform);
            row._lastPlayedDesc = (TextMeshProUGUI)Make.Text("Date", row.transform);
            row._versionDesc = (TextMeshProUGUI)Make.Text("Version", row.transform);
            // An existing save's main button carries the same SAVE_PANEL_SAVE label as the panel's
            // save button, because clicking it overwrites that save.
            row.mainButton = Make.Button("Overwrite", row.transform);
            Make.Text("Label", row.mainButton.transform, LocalizationManager.Translate("MainUI", "SAVE_PANEL_SAVE"));
            row.deleteButton = Make.Button("Delete", row.transform);
            Make.Text("Label", row.deleteButton.transform, LocalizationManager.Translate("MainUI", "MENU_DELETE"));
            manager.savePrefab = Make.Prefab(row).gameObject;
            return panel;
        }

        /// <summary>The saves to load (LoadManager), as the main menu lists them, and a back button.</summary>
        private static GameObject GameLoadPanel(Transform menu)
        {
            // The panel uses the same list and Back button as SavePanel, without a name field or
            // save button. Its row differs only in being a LoadPrefab whose main button reads
            // MENU_LOAD.
            GameObject panel = Make.Ui("LoadPanel", menu);
            panel.SetActive(false);
            LoadManager manager = panel.AddComponent<LoadManager>();
            manager.spawnTransform = SaveList(panel);
            Make.Text("Label", Make.Button("Back", panel.transform, () => panel.SetActive(false)).transform, LocalizationManager.Translate("MainUI", "MENU_BACK"));

            LoadPrefab row = Make.Ui<LoadPrefab>("Save", null);
            row._saveNameDesc = (TextMeshProUGUI)Make.Text("Name", row.transform);
            row._timePlayedDesc = (TextMeshProUGUI)Make.Text("PlayTime", row.transform);
            row._lastPlayedDesc = (TextMeshProUGUI)Make.Text("Date", row.transform);
            row._versionDesc = (TextMeshProUGUI)Make.Text("Version", row.transform);
            row.mainButton = Make.Button("Load", row.transform);
            Make.Text("Label", row.mainButton.transform, LocalizationManager.Translate("MainUI", "MENU_LOAD"));
            row.deleteButton = Make.Button("Delete", row.transform);
            Make.Text("Label", row.deleteButton.transform, LocalizationManager.Translate("MainUI", "MENU_DELETE"));
            manager.loadPrefab = Make.Prefab(row).gameObject;
            return panel;
        }
    }
}
