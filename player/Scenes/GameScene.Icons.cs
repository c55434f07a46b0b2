// The "Game" scene's icons, cursor look and station buttons: the cursor images InputManager shows
// (normal, over an interactable, rotating the camera, scrolling at each screen border) and the HUD's
// station management buttons (ButtonsStationManagementAnim: an icon that widens to show its label
// on hover), as the scene file would set them.
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Events;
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
