// The "Game" scene's goal and end: the play-time overlay, the end panel with its score rows and
// portraits, what ScoreManager counts, the hub's lift, the tutorial checklist and the roadmap board.
using MimeRia.Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The quest's panels and the end of the game, after the HUD exists.</summary>
        public static void BuildQuest()
        {
            BuildOverlay();
            BuildEndPannel();
            BuildVictoryConditions();
            BuildScore();
            BuildGuide();
            BuildElevator();
            BuildTaskList();
            BuildRoadmap();
        }

        /// <summary>
        /// The hub's lift (AscenssorController), north of the hub and out from under its roof, off the
        /// east-west line where rooms join the hub (their junctions face east and west): its cabin
        /// (collider and three spots) that rises from the terrain's level to the station's floor, the
        /// waiting spots on either side, the door animator's states and the action labels.
        /// </summary>
        public static void BuildElevator()
        {
            AscenssorController lift = Make.Object<AscenssorController>("Elevator", Hub.transform);
            lift.transform.localPosition = new Vector3(4.5f, 0, 16);
            lift.gameObject.AddComponent<BoxCollider>();
            lift.Kind = INTERACTABLE.ELEVATOR;
            Make.Set(lift, "PositionUp", 0.5f);
            Make.Set(lift, "PositionDown", 0f);
            lift.TranslationLength = 1f;
            Make.Set(lift, "GoInsideStation", new UnityEngine.Localization.LocalizedString("Action", "ELEVATOR_GO_INSIDE"));
            Make.Set(lift, "GoOutsideStation", new UnityEngine.Localization.LocalizedString("Action", "ELEVATOR_GO_OUTSIDE"));
            Make.Set(lift, "EnterToAscensor", new UnityEngine.Localization.LocalizedString("Action", "ELEVATOR_ENTER"));
            Transform cabin = Make.Object("CabineMaster", lift.transform).transform;
            cabin.localPosition = new Vector3(0, 0.5f, 0);
            Make.Set(lift, "CabineMaster", cabin.gameObject);
            BoxCollider cabinBox = cabin.gameObject.AddComponent<BoxCollider>();
            cabinBox.center = new Vector3(0, 0.5f, 0);
            cabinBox.size = new Vector3(3, 3, 3);
            lift.CabineCollider = cabinBox;
            Blanks(lift, true);
            foreach (Vector3 spot in new[] { new Vector3(-0.7f, 0, 0.7f), new Vector3(0.7f, 0, 0.7f), new Vector3(0, 0, -0.7f) })
            {
                Transform t = Make.Object("Spot", cabin).transform;
                t.localPosition = spot;
                lift.SpotInsideElevator.Add(t);
            }
            lift.WaitingStation.localPosition = new Vector3(0, 0, -8.5f);
            lift.WaitingTerrain.localPosition = new Vector3(0, 0, 3);
            lift._entrance.localPosition = new Vector3(0, 0, 3);
            lift.StationInsideLayer = LayerMask.GetMask(StationLayer);
            lift.TerrainLayer = LayerMask.GetMask("Terrain");
            Animator doors = (Animator)Make.Get(lift, "_animator");
            doors.AddTransition("Interior open", "Interior idle");
            doors.AddTransition("Exterior open", "Exterior idle");
        }

        /// <summary>
        /// UI_TaskListManager (kept off the HUD, which the opening fade disables) with its row prefab
        /// and its Config: one entry per event it listens to (the entry's position picks the event),
        /// grouped in the order the tutorial asks for them, each with its line of the AI.
        /// </summary>
        public static void BuildTaskList()
        {
            UI_TaskListManager tasks = Make.Ui<UI_TaskListManager>("TaskList", Canvas.transform);
            Make.Set(tasks, "MasterTask", Make.Ui("Tasks", tasks.transform).transform);
            UI_ItemTaskListController row = Make.Prefab(Make.Ui<UI_ItemTaskListController>("Task", null));
            Make.Set(row, "Toggle", Make.Ui<Image>("Toggle", row.transform));
            Make.Set(row, "Text", Make.Text("Text", row.transform));
            Make.Set(row, "Green", Color.green);
            Blanks(row);
            Make.Set(tasks, "PrefabTask", row.gameObject);
            foreach ((int group, string key, bool optional, MELRONIA.AI_KEYS line) in new[]
            {
                (0, "REACH_STATION", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_REACH_STATION),
                (1, "OPEN_CRATE", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_COLLECT_RESSOURCES),
                (1, "LOAD_OXYGEN", false, MELRONIA.AI_KEYS.NONE),
                (1, "TAKE_OFF_EVA", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_STATION_TAKECARE),
                (2, "CONNECTOR", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_ASSEMBLE_CONNECTOR),
                (2, "DRILLING_PLATFORM", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_ASSEMBLE_DRILLING_PLATFORM),
                (3, "RARE_EARTH_WELL", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_INSTALL_RARE_EARTH_WELL),
                (3, "CARBON_WELL", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_INSTALL_CARBON_WELL),
                (4, "REFINERY", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_ASSEMBLE_REFINERY),
                (4, "REFLOW_FURNACE", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_INSTALL_REFLOW_FURNACE),
                (4, "NANOTUBER", false, MELRONIA.AI_KEYS.TUTO_VALIDATION_OBJECTIVE_INSTALL_CARBON_NANOTUBER),
                (5, "DEMO_WIN", false, MELRONIA.AI_KEYS.NONE),
                (5, "ROBOTIC_ARM", true, MELRONIA.AI_KEYS.NONE),
                (5, "ZIPLINE", true, MELRONIA.AI_KEYS.NONE),
                (5, "DYNAMITE", true, MELRONIA.AI_KEYS.NONE),
            })
            {
                tasks.Config.Add(new UI_TaskListManager.TaskListConfig
                {
                    Group = group,
                    Description = new UnityEngine.Localization.LocalizedString("TaskList", "TASK_" + key),
                    optionnal = optional,
                    audioKey = line,
                });
            }
        }

        /// <summary>The roadmap board in the hub (RoadmapController): a click on it opens the roadmap popup.</summary>
        public static void BuildRoadmap()
        {
            RoadmapController roadmap = Interactable<RoadmapController>("Roadmap", Hub.transform, new Vector3(0, 1, -7.9f));
            roadmap.transform.localScale = new Vector3(2, 2, 0.2f);
            roadmap.Validate = new UnityEngine.Localization.LocalizedString("MainUI", "ROADMAP_VALIDATE");
        }

        /// <summary>
        /// The AI guide: IAController's video panels, voice line, list of unlocked tutorials (opened
        /// by the guide's symbol on the HUD) and its clips; GuidelinesController's intro and
        /// tutorial boxes, each text a Guidelines entry named after its field (GUIDE_FIELD).
        /// </summary>
        public static void BuildGuide()
        {
            IAController ia = Managers.GetComponentInChildren<IAController>();
            GameObject guide = Make.Ui("IA", Hud.transform);
            ia.VideoPannel = Make.Ui("VideoPannel", guide.transform);
            ia.VideoPannelExtend = Make.Ui("VideoPannelExtend", guide.transform);
            ia.SelectionMenu = Make.Ui("SelectionMenu", guide.transform);
            ia.ContentPannelListUnlockedTutoriels = Make.Ui("Tutorials", ia.SelectionMenu.transform);
            ia.Voiceline = Make.Text("Voiceline", guide.transform);
            ia.ExtendTitle = Make.Text("Title", ia.VideoPannelExtend.transform);
            ia.RefVideo = Make.Ui<UnityEngine.Video.VideoPlayer>("Video", ia.VideoPannel.transform);
            ia.RefVideoExtended = Make.Ui<UnityEngine.Video.VideoPlayer>("Video", ia.VideoPannelExtend.transform);
            Make.Button("Extend", ia.VideoPannel.transform, ia.SwitchExtend);
            Make.Button("Reduce", ia.VideoPannelExtend.transform, ia.SwitchExtend);
            Make.Button("IASymbol", guide.transform, ia.ClickOnIASymbol);
            foreach (IAController.TUTO tuto in System.Enum.GetValues(typeof(IAController.TUTO)))
            {
                ia.VideosTutos.Add(new UnityEngine.Video.VideoClip("VIDEOTUTO_" + tuto, 8));
            }
            UI_Menu_BTN_Controller button = Make.Prefab(Make.Ui<UI_Menu_BTN_Controller>("TutorialButton", null));
            button.gameObject.AddComponent<Image>();
            button.Text.Add(new UI_Menu_BTN_Controller.MenuButton<TMP_Text> { Object = Make.Text("Text", button.transform), Normal = Color.white, Hover = Color.white, Click = Color.white });
            ia.prefabButtonTuto = button.gameObject;

            GuidelinesController guidelines = Managers.GetComponentInChildren<GuidelinesController>();
            for (System.Type t = typeof(GuidelinesController); t != typeof(object); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo f in t.GetFields(Fields))
                {
                    string key = "GUIDE_" + f.Name.ToUpperInvariant();
                    if (f.FieldType == typeof(UnityEngine.Localization.LocalizedString))
                    {
                        f.SetValue(guidelines, new UnityEngine.Localization.LocalizedString("Guidelines", key));
                    }
                    else if (f.FieldType == typeof(UnityEngine.Video.VideoClip))
                    {
                        f.SetValue(guidelines, new UnityEngine.Video.VideoClip(key, 8));
                    }
                }
            }
        }

        /// <summary>UI_PreAlphaFPSDisclamer's texts: play time, FPS and version.</summary>
        public static void BuildOverlay()
        {
            UI_PreAlphaFPSDisclamer overlay = Canvas.GetComponentInChildren<UI_PreAlphaFPSDisclamer>(true);
            overlay.Timer = Make.Text("Timer", overlay.transform);
            overlay.FPS = Make.Text("FPS", overlay.transform);
            overlay.TextNewVersion = Make.Text("Version", overlay.transform);
        }

        /// <summary>PannelManager's end panel prefab: outcome, portraits, score rows and the button back to the menu.</summary>
        public static void BuildEndPannel()
        {
            EndPannel end = Make.Prefab(Make.Ui<EndPannel>("EndPannel", null));
            end.Background = end.gameObject.AddComponent<Image>();
            end.BackgroundVictory = (Sprite)Blank(typeof(Sprite), null, "Victory");
            end.BackgroundDefeat = (Sprite)Blank(typeof(Sprite), null, "Defeat");
            end.TitleText = Make.Text("Title", end.transform);
            end.PortraitContent = Make.Ui("Portraits", end.transform).transform;
            end.Content = Make.Ui("Score", end.transform).transform;
            end.ScoreName = Make.Prefab(Make.Text("ScoreName", null)).gameObject;
            end.ScoreValue = Make.Prefab(Make.Text("ScoreValue", null)).gameObject;
            end.ScoreNameFinal = Make.Prefab(Make.Text("ScoreNameFinal", null)).gameObject;
            end.ScoreValueFinal = Make.Prefab(Make.Text("ScoreValueFinal", null)).gameObject;
            end.Separator = Make.Prefab(Make.Ui<Image>("Separator", null)).gameObject;
            EndGamePortrait portrait = Make.Prefab(Make.Ui<EndGamePortrait>("Portrait", null));
            portrait.PortraitImage = portrait.gameObject.AddComponent<Image>();
            portrait.BorderDeath = Make.Ui("Dead", portrait.transform);
            end.PortraitPrefab = portrait.gameObject;
            Make.Button("Next", end.transform, end.Next);
            Pannels.EndPannel = end.gameObject;
        }

        /// <summary>
        /// PannelManager's objectives panel (VictoryConditionsPanel): the quest list on the left, its
        /// missions under it, and the title, description and goal rows it fills in.
        /// </summary>
        public static void BuildVictoryConditions()
        {
            VictoryConditionsPanel panel = Make.Prefab(Make.Ui<VictoryConditionsPanel>("VictoryConditions", null));
            panel.CloseButton = Make.Button("Close", panel.transform);
            panel.TitlePrefab = TextPrefab("Title");
            panel.TitleDescPrefab = TextPrefab("TitleDesc");
            panel.MissionDescPrefab = TextPrefab("MissionDesc");
            panel.MissionTextPrefab = TextPrefab("MissionText");
            panel.GoalPrefab = Goal("Goal");
            panel.FinalGoalPrefab = Goal("FinalGoal");
            panel.QuestScrollViewPrefab = QuestRow();
            Blanks(panel, true);
            Pannels.VictoryConditionPannel = panel.gameObject;
        }

        /// <summary>A quest's row in the objectives panel, with its missions' row prefab.</summary>
        private static GameObject QuestRow()
        {
            MissionScrollViewContent mission = Make.Prefab(Make.Ui<MissionScrollViewContent>("Mission", null));
            Blanks(mission, true);
            for (int i = 0; i < 2; i++)
            {
                mission.PointerEnter.Add(new MissionScrollViewContent.ColorEvent { Event = new UnityEngine.Events.UnityEvent<Color>() });
                mission.PointerExit.Add(new MissionScrollViewContent.ColorEvent { Event = new UnityEngine.Events.UnityEvent<Color>() });
            }
            QuestScrollViewContent quest = Make.Prefab(Make.Ui<QuestScrollViewContent>("Quest", null));
            quest.MissionScrollViewPrefab = mission.gameObject;
            Blanks(quest, true);
            quest.Tooltip = Make.Ui<ToolTipsUISimple>("Tooltip", quest.transform);
            return quest.gameObject;
        }

        private static GameObject TextPrefab(string name)
        {
            return Make.Prefab(Make.Text(name, null)).gameObject;
        }

        private static GameObject Goal(string name)
        {
            GoalPrefab goal = Make.Prefab(Make.Ui<GoalPrefab>(name, null));
            return Blanks(goal, true).gameObject;
        }

        /// <summary>ScoreManager's resource families and the shuttle piece it counts.</summary>
        public static void BuildScore()
        {
            ScoreManager score = Managers.GetComponentInChildren<ScoreManager>();
            score.RessourcesPrim.AddRange(new[] { RESSOURCES.CARBON, RESSOURCES.RARE_EARTH, RESSOURCES.FRUIT });
            score.RessourcesSnd.AddRange(new[] { RESSOURCES.CARBON_FIBER, RESSOURCES.ELECTRONIC_PART, RESSOURCES.CARBON_NANOTUBE, RESSOURCES.RATION });
            score.ShuttlePiece = RESSOURCES.FLIGHT_COMPUTER;
        }
    }
}
