using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class QuestTests
    {
        [Fact]
        public void TheEndPanelShowsTheOutcomePortraitsAndScoreAndGoesBackToTheMenu()
        {
            using Session s = GameStart.NewGame();
            string output = GameStart.StartLog + s.RunLogged("call PannelManager.EndGame false\nframes 5");
            System.IO.File.WriteAllText("/tmp/h16/end.txt", output + s.Run("show /Canvas"));
            EndPannel end = Object.FindObjectOfType<EndPannel>();
            Assert.Equal("Mission accomplished", end.TitleText.text);
            Assert.Equal(Singleton<MimeRia.Character.CharacterManager>.Access.GetAllChar().Count, end.PortraitContent.childCount);
            Assert.Contains(end.Content.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "Final score");
            output += s.RunLogged("click /Canvas/Pannels/EndPannel(Clone)/Next\nframes 3");
            Assert.Equal("Main menu", s.Run("scene").Trim());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheThirdFlightComputerFromASatelliteEndsTheGameInVictory()
        {
            using Session s = GameStart.NewGame(2);
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall RessourceManager.AddRessource FLIGHT_COMPUTER 2\ncall SatelliteController.OnButtonClick\nframes 300");
            System.IO.File.WriteAllText("/tmp/h16/sat.txt", output + s.Run("show /Canvas/Pannels") + Singleton<MimeRia.Character.CharacterManager>.Access.GetSelectedCharacter().transform.position);
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 1900");
            System.IO.File.WriteAllText("/tmp/h16/sat.txt", output + s.Run("show /Canvas/Pannels"));
            Assert.Equal(3, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.FLIGHT_COMPUTER));
            Assert.Equal("Mission accomplished", Object.FindObjectOfType<EndPannel>().TitleText.text);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheGuideUnlocksItsFirstTutorialAndReplaysItFromItsList()
        {
            using Session s = GameStart.NewGame(2);
            IAController ia = Singleton<IAController>.Access;
            string output = GameStart.StartLog + s.RunLogged("frames 200");
            System.IO.File.WriteAllText("/tmp/h16/guide.txt", output + s.Run("show /Canvas"));
            Assert.Contains(IAController.TUTO.CAMERA, ia.UnlockedTutoriels);
            Assert.True(ia.VideoPannel.activeSelf);
            output += s.RunLogged("frames 300\nclick /Canvas/HUD/IA/IASymbol\nframes 10");
            System.IO.File.WriteAllText("/tmp/h16/guide.txt", output + s.Run("show /Canvas/HUD/IA"));
            Assert.True(ia.SelectionMenu.activeSelf);
            Transform list = ia.ContentPannelListUnlockedTutoriels.transform;
            Assert.Equal("Camera", list.GetChild(0).GetComponentInChildren<TMPro.TMP_Text>().text);
            output += s.RunLogged("click /Canvas/HUD/IA/SelectionMenu/Tutorials/TutorialButton(Clone)\nframes 20");
            Assert.True(ia.VideoPannel.activeSelf);
            Assert.Equal("VIDEOTUTO_CAMERA", ia.RefVideo.clip.name);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheObjectivesPanelShowsTheGoalsFollowingTheStock()
        {
            using Session s = GameStart.NewGame(2);
            QuestManager quests = Singleton<QuestManager>.Access;
            Assert.False(quests.UniqueGoal(GOAL.STOCK_REPARATION_MAT).IsComplete);
            string output = GameStart.StartLog + s.RunLogged("call RessourceManager.AddHundrerRessources\nkey PannelVictory\nframes 5");
            Assert.True(quests.UniqueGoal(GOAL.STOCK_REPARATION_MAT).IsComplete);
            Assert.False(quests.UniqueGoal(GOAL.REPAIR_COCKPIT).IsComplete);
            VictoryConditionsPanel panel = Object.FindObjectOfType<VictoryConditionsPanel>();
            Assert.Equal("Escape", panel.ArtworkText.text);
            output += s.RunLogged("click /Canvas/Pannels/VictoryConditions(Clone)/LeftContent/Quest(Clone)/Mission(Clone)\nframes 40");
            System.IO.File.WriteAllText("/tmp/h16/panel.txt", output + s.Run("show /Canvas/Pannels"));
            GoalPrefab[] goals = panel.GoalsTransform.GetComponentsInChildren<GoalPrefab>();
            Assert.Equal(3, goals.Length);
            Assert.Contains("Stock carbon fibre", goals[0].Text.text);
            Assert.True(goals[0].CheckMark.gameObject.activeSelf);
            Assert.False(goals[2].CheckMark.gameObject.activeSelf);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
