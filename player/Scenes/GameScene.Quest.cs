// The "Game" scene's goal and end: the play-time overlay, the end panel with its score rows and
// portraits, and what ScoreManager counts.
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
