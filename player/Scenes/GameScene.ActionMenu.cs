// The "Game" scene's action menu: the prefab that UiManager.OpenActionMenu instantiates under the
// canvas (UI_ActionDirController, its background and one UI_ActionDirButton per action), as the
// scene file would hold it.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The action menu prefab on UiManager: a fading background and the button prefab laid out on an arc.</summary>
        public static void BuildActionMenu()
        {
            UI_ActionDirController menu = Make.Ui<UI_ActionDirController>("ActionMenu", null);
            menu.gameObject.AddComponent<CanvasGroup>().alpha = 0;
            menu.background = Make.Ui<Image>("Background", menu.transform);
            menu.ColorMan = Global.ColorManager;
            menu.R = 120;
            menu.theta = 20;
            menu.deltaY = 25;
            menu.diminutionRayonF = 1.5f;
            menu.ActionDirButtonPrefab = Make.Prefab(ActionButtonPrefab()).gameObject;
            Ui.ActionDirPrefab = Make.Prefab(menu).gameObject;
        }

        /// <summary>An action button (UI_ActionDirButton): background and outline (plain and skill-coloured), icon, label, skill badge.</summary>
        public static UI_ActionDirButton ActionButtonPrefab()
        {
            UI_ActionDirButton button = Make.Ui<UI_ActionDirButton>("ActionButton", null);
            button.gameObject.AddComponent<CanvasGroup>().alpha = 0;
            Make.Set(button, "Background", button.gameObject.AddComponent<Image>());
            foreach (string image in new[] { "Outline", "Icone", "BackgroundColored", "OutlineColored" })
            {
                Make.Set(button, image, Make.Ui<Image>(image, button.transform));
            }
            Make.Set(button, "Text", Make.Text("Label", button.transform));
            SkillButtonUI skill = Make.Ui<SkillButtonUI>("Skill", button.transform);
            skill.image = skill.gameObject.AddComponent<Image>();
            skill.text = (TextMeshProUGUI)Make.Text("Level", skill.transform);
            Make.Set(button, "skillButtonUI", skill);
            button.ColorMan = Global.ColorManager;
            button.Jaune = Color.yellow;
            button.Gris = Color.gray;
            button.Noir = Color.black;
            return button;
        }
    }
}
