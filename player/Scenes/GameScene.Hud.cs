// The "Game" scene's canvas: UiManager, PannelManager and the HUD, with the prefabs the code
// instantiates (notifications, tooltips, event boxes).
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Player
{
    public static partial class GameScene
    {
        public static UiManager Ui;
        public static PannelManager Pannels;
        public static GameObject Hud;
        public static NotificationManager Notifications;

        /// <summary>The canvas with UiManager on it (the action menu opens under it) and the notification column.</summary>
        public static void BuildCanvas()
        {
            Canvas = Make.Canvas();
            Canvas.gameObject.AddComponent<CanvasScaler>();
            Ui = Canvas.gameObject.AddComponent<UiManager>();
            Global.UIiManager = Ui;
            Global.UIparentInstance = Canvas.gameObject;
            Notifications = Make.Ui<NotificationManager>("Notifications", Canvas.transform);
        }

        /// <summary>The HUD and the panel manager with its panel prefabs.</summary>
        public static void BuildHud()
        {
            Hud = Make.Ui("HUD", Canvas.transform);
            Hud.AddComponent<Image>();
            Hud.AddComponent<Mask>();
            GameObject pannels = Make.Ui("Pannels", Canvas.transform);
            Pannels = pannels.AddComponent<PannelManager>();
            Pannels.HUD = Hud;
            Pannels.Blur = Make.Ui("Blur", Canvas.transform);
            Pannels.Blur.SetActive(false);
            Pannels.PrefabEventUI = EventBoxPrefab("EventBox");
            Pannels.Event169 = EventBoxPrefab("EventBox169");
            Make.Set(Notifications, "NotifPrefab", NotificationPrefab());
            Make.Object<UIWorldManager>("UIWorldManager", Canvas.transform);
            BorderIconesManager borderIcons = Make.Ui<BorderIconesManager>("BorderIconesManager", Canvas.transform);
            borderIcons.prefabIconeRonde = BorderIconPrefab("IconCircle");
            borderIcons.prefabIconDanger = BorderIconPrefab("IconTriangle");
            Blanks(borderIcons);
            Make.Object<UI_CharManager>("UI_CharManager", Hud.transform);
            // The play-time overlay stays out of the HUD: the opening fade disables the HUD, and a
            // disabled DataMonoBehavior leaves the save (DataManager.DataClass).
            Make.Ui<UI_PreAlphaFPSDisclamer>("UI_PreAlphaFPSDisclamer", Canvas.transform);
            InfoBubble();
            Make.Ui<Image>("StartFade", Canvas.transform).gameObject.AddComponent<StartBackgroundFade>();
        }

        /// <summary>A notification (NotificationController): symbol, countdown gauge and counter, the text that slides out.</summary>
        public static GameObject NotificationPrefab()
        {
            NotificationController notif = Make.Ui<NotificationController>("Notification", null);
            notif.AnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            Make.Set(notif, "RefOutline2", notif.gameObject.AddComponent<Outline>());
            RectTransform extension = (RectTransform)Make.Ui("ExtentionText", notif.transform).transform;
            Make.Set(notif, "ExtentionText", extension);
            Make.Set(notif, "Text", Make.Text("Text", extension));
            Blanks(notif);
            return Make.Prefab(notif).gameObject;
        }

        /// <summary>An icon on the screen's border (BorderIcone) pointing at a target off screen: background, symbol, outlines.</summary>
        public static GameObject BorderIconPrefab(string name)
        {
            BorderIcone icon = Make.Ui<BorderIcone>(name, null);
            icon.Background = Make.Ui<Image>("Background", icon.transform);
            icon.BackgroundRectTrans = (RectTransform)icon.Background.transform;
            icon.Contour1 = Make.Ui<Image>("Contour1", icon.Background.transform);
            icon.Contour2 = Make.Ui<Image>("Contour2", icon.Background.transform);
            icon.Symbol = Make.Ui<Image>("Symbol", icon.Background.transform);
            icon.symbolRecTrans = (RectTransform)icon.Symbol.transform;
            return Make.Prefab(icon).gameObject;
        }

        /// <summary>An event box (UI_PannelEvent): art or video, title, text and one choice button per action.</summary>
        public static GameObject EventBoxPrefab(string name)
        {
            UI_PannelEvent box = Make.Ui<UI_PannelEvent>(name, null);
            box.gameObject.AddComponent<Image>();
            box.RefVideo = Make.Ui<VideoPlayer>("Video", box.transform);
            box.MasterBouttons = Make.Ui("Choices", box.transform).transform;
            box.bouttonPrefab = Make.Prefab(EventButton("Choice", null)).gameObject;
            Blanks(box);
            return Make.Prefab(box).gameObject;
        }

        /// <summary>A choice button (BouttonEventBox) with its label and skill badge.</summary>
        public static BouttonEventBox EventButton(string name, Transform parent)
        {
            BouttonEventBox button = Make.Ui<BouttonEventBox>(name, parent);
            Make.Set(button, "Background", button.gameObject.AddComponent<Image>());
            Make.Set(button, "Text", Make.Text("Label", button.transform));
            SkillButtonUI skill = Make.Ui<SkillButtonUI>("Skill", button.transform);
            skill.image = skill.gameObject.AddComponent<Image>();
            skill.text = (TextMeshProUGUI)Make.Text("Level", skill.transform);
            Make.Set(button, "skillButtonUI", skill);
            button.Black = Color.black;
            button.Yellow = Color.yellow;
            return button;
        }

        /// <summary>The tooltip bubble (InfoBulleV2) with the lines, texts and images it builds tooltips from.</summary>
        public static void InfoBubble()
        {
            InfoBulleV2 bubble = Make.Ui<InfoBulleV2>("InfoBulle", Canvas.transform);
            bubble.gameObject.AddComponent<VerticalLayoutGroup>();
            bubble._verticalLayoutRecTransf = (RectTransform)bubble.transform;
            bubble.VerticalLayout = Make.Ui("Lines", bubble.transform).transform;
            GameObject Line(string name, bool horizontal)
            {
                GameObject line = Make.Ui(name, null);
                line.AddComponent<Image>();
                if (horizontal)
                {
                    line.AddComponent<HorizontalLayoutGroup>();
                }
                else
                {
                    line.AddComponent<VerticalLayoutGroup>();
                }
                return Make.Prefab(line.transform).gameObject;
            }
            GameObject Text(string name) => Make.Prefab(Make.Text(name, null)).gameObject;
            // A short text sizes itself to its content (a tooltip may turn that off for a fixed width).
            GameObject ShortText(string name)
            {
                GameObject text = Text(name);
                text.AddComponent<ContentSizeFitter>();
                return text;
            }
            bubble.LineHorizontalLayoutContentSizeFitter = Line("LineFitter", true);
            // The EVA module's tooltip sets the spacing of this line's VerticalLayoutGroup.
            bubble.LineHorizontalLayoutContentSizeFitter.AddComponent<VerticalLayoutGroup>();
            bubble.LineHorizontalLayoutContentSizeParent = Line("LineParent", true);
            bubble.LineVerticalLayout = Line("LineVertical", false);
            bubble.SpacePrefab = Make.Prefab(Make.Ui("Space", null).transform).gameObject;
            bubble.ImagePrefab = Make.Prefab(Make.Ui<Image>("Image", null)).gameObject;
            bubble.LongTextPrefab = Text("LongText");
            bubble.ShortTextGilroyBold = ShortText("GilroyBold");
            bubble.ShortTextTitiliumRegular = ShortText("TitiliumRegular");
            bubble.ShortTextTitiliumBold = ShortText("TitiliumBold");
            bubble.ShortTextTitiliumSemiBold = ShortText("TitiliumSemiBold");
            bubble.PrerequisitePrefab = PrerequisitePrefab();
            GameObject separator = Make.Ui("YellowSeparator", null);
            separator.AddComponent<Image>().color = Color.yellow;
            separator.AddComponent<UI_RectTransfParentWidth>();
            bubble.YellowSeparator = Make.Prefab(separator.transform).gameObject;
        }
    }
}
