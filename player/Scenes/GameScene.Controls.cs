// The "Game" scene's controls: the HUD's clock (speed buttons, hour and day, the day banner), the
// camera buttons (lock, inside/outside view), the camera's playable area, follow, roof and
// station layers, and the parallax camera, as the scene file would hold them.
using MimeRia.Camera;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        public static void BuildControls()
        {
            BuildClockHud();
            BuildCameraHud();
            BuildRessourceBar();
            BuildHighlights();
            // The developer console: while it is open, InputManager ignores the game's keys.
            Make.Ui<QFSW.QC.QuantumConsole>("QuantumConsole", Canvas.transform);
        }

        /// <summary>The speed buttons (pause, x1, x2, x4), the hour gauge and texts, the "Day N" banner.</summary>
        public static void BuildClockHud()
        {
            GameObject clock = Make.Ui("Clock", Hud.transform);
            for (int speed = 0; speed < 4; speed++)
            {
                UI_ButtonSpeed button = Make.Ui<UI_ButtonSpeed>("Speed" + speed, clock.transform);
                button.buttonSpeed = speed;
                button.ImageToSwap.Add(new UI_ButtonSpriteSwap2.SpriteCollection
                {
                    TargetImage = button.gameObject.AddComponent<Image>(),
                    Normal = (Sprite)Blank(typeof(Sprite), null, "Normal"),
                    Actived = (Sprite)Blank(typeof(Sprite), null, "Actived"),
                });
            }
            UI_DayNightCycle cycle = clock.AddComponent<UI_DayNightCycle>();
            cycle.Jauge = Make.Ui<Image>("Gauge", clock.transform);
            cycle.DayText = (TextMeshProUGUI)Make.Text("Day", clock.transform);
            cycle.HourText = (TextMeshProUGUI)Make.Text("Hour", clock.transform);

            DayShaderAnimation banner = Make.Ui<DayShaderAnimation>("DayBanner", Canvas.transform);
            banner.spawn = Make.Ui("Title", banner.transform).transform;
            banner.spawn2 = Make.Ui("Description", banner.transform).transform;
            banner.title = new LocalizedString("MainUI", "UI_DAY");
            banner.description = new LocalizedString("MainUI", "UI_DAY_DESCRIPTION");
            GameObject letter = Make.Ui("Letter", null);
            letter.AddComponent<TextMeshProUGUI>();
            letter.AddComponent<CanvasGroup>();
            banner.prefabChar = Make.Prefab(letter.transform).gameObject;
        }

        /// <summary>
        /// The camera lock and inside/outside buttons, the camera's observer (follows the selected
        /// character), the roof colliders switched by the view, the parallax camera, and the edge
        /// scrolling of the scene's camera settings.
        /// </summary>
        public static void BuildCameraHud()
        {
            GameObject cameraButtons = Make.Ui("CameraButtons", Hud.transform);
            Make.Ui<Image>("CameraLock", cameraButtons.transform).gameObject.AddComponent<UI_CameraLock>();
            UI_RefreshLevelDiplay view = null;
            Button inOut = Make.Button("InOutView", cameraButtons.transform, () => view.OnClick());
            view = inOut.gameObject.AddComponent<UI_RefreshLevelDiplay>();
            Make.Set(view, "In", Make.Ui("In", inOut.transform));
            Make.Set(view, "Out", Make.Ui("Out", inOut.transform));

            GameObject cam = Global.CamController.gameObject;
            cam.AddComponent<CameraObserver>();
            BoxCollider map = Make.Object<BoxCollider>("PlayableArea", World);
            map.gameObject.layer = LayerMask.NameToLayer("HorsMap");
            map.transform.position = new Vector3(0, -100, 0);
            map.transform.localScale = new Vector3(600, 1, 600);
            Global.CamController.HorsMapLayer = LayerMask.GetMask("HorsMap");
            Global.CamController.CameraPlayableArea.Add(map);
            CameraData data = cam.GetComponent<CameraData>();
            data.BorderDisplacement = true;
            data.BorderPercentLarger = 0.02f;
            data.ZoomLevel.InitialValue = 3;
            data.Theta.InitialValue = 45;
            data.Phi.InitialValue = -90;

            GameObject roof = Make.Object("HubRoof", Hub.transform);
            roof.transform.position = new Vector3(0, 4, 0);
            roof.transform.localScale = new Vector3(20, 0.5f, 20);
            roof.layer = LayerMask.NameToLayer("Roof");
            roof.AddComponent<BoxCollider>();
            Global.CamController.TerrainLayer = LayerMask.GetMask("Terrain");
            Global.CamController.RoofLayer = LayerMask.GetMask("Roof");
            Global.CamController.StationLayer = LayerMask.GetMask(StationLayer);
            CameraColliderController roofs = Make.Object<CameraColliderController>("CameraColliderController", World);
            Make.Set(roofs, "RoofColliders", new System.Collections.Generic.List<GameObject> { roof });

            GameObject parallax = Make.Object("ParallaxCamera", World);
            Make.Set(parallax.AddComponent<ParallaxCamera>(), "_parallaxFactor", 0.5f);
        }

        /// <summary>The bubble's list of unmet prerequisites (PrerquisiteController): one text line per prerequisite.</summary>
        public static GameObject PrerequisitePrefab()
        {
            PrerquisiteController list = Make.Ui<PrerquisiteController>("Prerequisites", null);
            list.gameObject.AddComponent<VerticalLayoutGroup>();
            list.ParentText = list.transform;
            list.prefabText = Make.Prefab(Make.Text("Prerequisite", null)).gameObject;
            return Make.Prefab(list).gameObject;
        }

        /// <summary>
        /// The resource bar: one counter (UI_ressourceDisplay) per resource with its storage gauge and
        /// change notes, in a list that folds and unfolds with its arrow (UI_ChildAnimationRessource).
        /// </summary>
        public static void BuildRessourceBar()
        {
            UI_ChildAnimationRessource bar = Make.Ui<UI_ChildAnimationRessource>("Ressources", Hud.transform);
            bar.RessourcesParent = (RectTransform)Make.Ui("List", bar.transform).transform;
            bar.RessourcesParent.localPosition = new Vector3(0, -40, 0);
            Button arrow = Make.Button("Arrow", bar.transform, bar.OnClickButton);
            bar.Arrow = (RectTransform)arrow.transform;

            GameObject note = Make.Ui("Note", null);
            note.AddComponent<Image>();
            Make.Ui<Image>("Symbol", note.transform);
            Make.Text("Value", note.transform);
            Make.Ui<Image>("outline", note.transform);
            GameObject notePrefab = Make.Prefab(note.transform).gameObject;

            foreach (RESSOURCES type in System.Enum.GetValues(typeof(RESSOURCES)))
            {
                UI_ressourceDisplay display = Make.Ui<UI_ressourceDisplay>(type.ToString(), bar.RessourcesParent);
                display.Type = type;
                display.Background = display.gameObject.AddComponent<Image>();
                Make.Set(display, "_text", Make.Text("Amount", display.transform));
                Make.Set(display, "Jauge", Make.Ui<Image>("Jauge", display.transform));
                Make.Set(display, "Icon", Make.Ui<Image>("Icon", display.transform));
                Make.Set(display, "ToolTip", new LocalizedString("Ressource", "TOOLTIP_RESSOURCE"));
                display.LogBoxPrefab = notePrefab;
                display.animCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
                bar.Ressources.Add(display.gameObject.AddComponent<CanvasGroup>());
                Ui.Ressources.Add(display);
            }
        }

        /// <summary>
        /// The hover highlight of the station's machines (HighLightInteractable): each machine's model
        /// moves to the selection layer while hovered or while the information overlay is on.
        /// </summary>
        public static void BuildHighlights()
        {
            foreach (string machine in new[] { "Constructor", "Reactor", "Terminal" })
            {
                Transform t = Hub.transform.Find(machine);
                Make.Object<MeshRenderer>("Model", t);
                t.gameObject.AddComponent<MimeRia.Engine.HighLightInteractable>();
            }
        }
    }
}
