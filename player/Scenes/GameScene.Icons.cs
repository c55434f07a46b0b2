// The "Game" scene's icons, cursor look and station buttons: the cursor images InputManager shows
// (normal, over an interactable, rotating the camera, scrolling at each screen border) and the HUD's
// station management buttons (ButtonsStationManagementAnim: an icon that widens to show its label
// on hover) and its shortcut buttons, as the scene file would set them.
using System.Collections.Generic;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The cursor images on InputManager (which lives on from the main menu) and the station management buttons.</summary>
        public static void BuildIcons()
        {
            InputManager input = Singleton<InputManager>.Access;
            foreach (string cursor in new[] { "CursorNormal", "CursorAction", "CursorRotation", "CursorBorderTop", "CursorBorderLeft", "CursorBorderRight", "CursorBorderBottom" })
            {
                Make.Set(input, cursor, Resources.Load<Texture2D>("Cursors/" + cursor));
            }
            GameObject bar = Make.Ui("StationManagement", Hud.transform);
            StationButton("Crew", bar.transform, "Crew", () => PannelManager.Access.OpenSkillPannel(CharacterManager.Access.GetSelectedCharacter(), CrewQuarterPanel.Panel.Stats));
            StationButton("Objectives", bar.transform, "Objectives", () => PannelManager.Access.OpenVictoryConditionPannel());
            HudButtons();
        }

        /// <summary>
        /// The HUD's shortcut row: the options button (UI_SimpleButton), the crew button that tints on
        /// hover (UI_GenericButton), the help icon (GenericButton), the log button (BtnWithEvent) and
        /// the outside/inside view pair (UI_ButtonModuleSelection), each with its help bubble.
        /// </summary>
        private static void HudButtons()
        {
            Transform row = Make.Ui("Shortcuts", Hud.transform).transform;
            UI_SimpleButton options = Make.Ui<UI_SimpleButton>("Options", row);
            options.LOC_ToolTip = new LocalizedString("MainUI", "PAUSE_TITLE");
            options.OnClick.AddListener(() => PannelManager.Access.OpenOptionPannel());

            UI_GenericButton crew = Make.Ui<UI_GenericButton>("Crew", row);
            crew.AffectImages = crew.AffectText = true;
            crew.ImagesConfig.Add(new UI_GenericButton.ImageSwitchColor { reference = crew.gameObject.AddComponent<Image>(), OnHover = Color.yellow, ExitHover = Color.black });
            crew.TextConfig.Add(new UI_GenericButton.TextSwitchColor { reference = Make.Text("Label", crew.transform, "Crew"), OnHover = Color.black, ExitHover = Color.white });
            crew.OnClick.AddListener(() => PannelManager.Access.OpenSkillPannel());

            Make.Ui<GenericButton>("Help", row).LOC_ToolTip = new LocalizedString("MainUI", "HUD_HELP");

            BtnWithEvent log = Make.Ui<BtnWithEvent>("Objectives", row);
            Make.Set(log, "Background", log.gameObject.AddComponent<Image>());
            Make.Set(log, "Text", Make.Text("Label", log.transform, "Objectives"));
            log.Black = Color.black;
            log.Yellow = Color.yellow;
            log.OnClickEvent.AddListener(() => PannelManager.Access.OpenVictoryConditionPannel());

            UI_ButtonModuleSelection outside = ViewButton("Outside", row, false), inside = ViewButton("Inside", row, true);
            Make.Set(outside, "LinkedButton", new List<UI_ButtonModuleSelection> { inside });
            Make.Set(inside, "LinkedButton", new List<UI_ButtonModuleSelection> { outside });
            Make.Set(outside, "ClickOnStart", true);
        }

        /// <summary>One of the view pair: selecting it sets the inside view on or off.</summary>
        private static UI_ButtonModuleSelection ViewButton(string name, Transform parent, bool inside)
        {
            UI_ButtonModuleSelection button = Make.Ui<UI_ButtonModuleSelection>(name, parent);
            Make.Set(button, "Background", button.gameObject.AddComponent<Image>());
            Make.Set(button, "Text", Make.Text("Label", button.transform, name));
            Make.Set(button, "CloseBlack", Color.black);
            Make.Set(button, "Yellow", Color.yellow);
            Make.Set(button, "BackgroundCol", Color.gray);
            UnityEvent clicked = new UnityEvent();
            clicked.AddListener(() => MimeRia.Camera.CameraData.Access.DisplayInsideBtn.Value = inside);
            Make.Set(button, "OnClicked", clicked);
            return button;
        }

        /// <summary>A station management button: background, border, icon and the label shown when it widens.</summary>
        private static ButtonsStationManagementAnim StationButton(string name, Transform parent, string label, UnityAction onClick)
        {
            ButtonsStationManagementAnim button = Make.Ui<ButtonsStationManagementAnim>(name, parent);
            button.Background = button.gameObject.AddComponent<Image>();
            button.Border = Make.Ui<Image>("Border", button.transform);
            button.Icon = Make.Ui<Image>("Icon", button.transform);
            button.Text = Make.Text("Label", button.transform, label);
            button.Black = Color.black;
            button.Yellow = new Color(1f, 0.93f, 0f);
            button.Gray = Color.gray;
            button.OnClickEvent.AddListener(onClick);
            return button;
        }
    }
}
