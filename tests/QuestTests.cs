/*
 * Tests the game's endings, intro, guide, objectives, checklist, roadmap board and overlay, each
 * starting from a new game or from WorldTests.Playing. The satellite and lift tests send the
 * selected character to a world position with an order built by WorldTests.Order. Most tests put
 * GameStart.StartLog in front of their output, so errors printed while the scene loaded also fail
 * them. Outcomes are read from the panels' fields, from event-box titles through
 * WorldTests.BoxTitle or Player.Make.Get, and from the scene name through the `scene` command.
 */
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
            // EndGame with false ends in victory, shown as "Mission accomplished".
            string output = GameStart.StartLog + s.RunLogged("call PannelManager.EndGame false\nframes 5");
            EndPannel end = Object.FindObjectOfType<EndPannel>();
            Assert.Equal("Mission accomplished", end.TitleText.text);
            // There is one portrait per character in the crew list.
            Assert.Equal(Singleton<MimeRia.Character.CharacterManager>.Access.GetAllChar().Count, end.PortraitContent.childCount);
            Assert.Contains(end.Content.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "Final score");
            output += s.RunLogged("click /Canvas/Pannels/EndPannel(Clone)/Next\nframes 3");
            // Next leaves for the main menu within 3 frames, and Trim drops the whitespace around
            // the printed scene name.
            Assert.Equal("Main menu", s.Run("scene").Trim());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheDeathOfTheWholeCrewEndsTheGameInDefeat()
        {
            using Session s = GameStart.NewGame(2);
            string output = GameStart.StartLog + s.RunLogged("frames 250");
            // Each character's inspector button (ControllerChar.KillCharacter), as the game's own death paths call it.
            foreach (MimeRia.Character.ControllerChar character in Singleton<MimeRia.Character.CharacterManager>.Access.GetAllChar())
            {
                // KillCharacter is called on each member directly, with no frames between, so the
                // whole crew dies in one step.
                character.KillCharacter();
            }
            output += s.RunLogged("frames 5");
            EndPannel end = Object.FindObjectOfType<EndPannel>();
            Assert.Equal("Mission failed", end.TitleText.text);
            // Every portrait must show its death border.
            Assert.All(end.PortraitContent.GetComponentsInChildren<EndGamePortrait>(), p => Assert.True(p.BorderDeath.activeSelf));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheThirdFlightComputerFromTheSatellitesEndsTheGameInVictory()
        {
            using Session s = WorldTests.Playing();
            string output = "";
            // Sorting by x visits the satellites in the same west-to-east order on every run.
            foreach (SatelliteController satellite in Object.FindObjectsOfType<SatelliteController>().OrderBy(w => w.transform.position.x))
            {
                // The order, then triple speed for 250 frames, brings Jack to the wreck, whose
                // event box opens.
                output += s.RunLogged(WorldTests.Order(satellite.transform.position) + "key numpad3\nframes 250");
                Assert.Equal("Satellite wreck", WorldTests.BoxTitle());
                // Take it out carefully: a sure minute of work, which Jack, in good spirits, does not refuse.
                output += s.RunLogged("call CharacterManager.SetJauge Jack MENTAL_HEALTH 90\nclick /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nkey numpad3\nframes 600");
                // Up to 10 more waits of 100 frames are run, ending as soon as the satellite is no
                // longer active.
                for (int wait = 0; wait < 10 && satellite.IsActive.Value; wait++)
                {
                    output += s.RunLogged("frames 100");
                }
                Assert.False(satellite.IsActive.Value);
                // While no end panel is up, the recovery box is checked and dismissed. The final
                // recovery, which brings the count to 3, shows the end panel instead.
                if (Object.FindObjectOfType<EndPannel>() == null)
                {
                    Assert.Equal("Flight computer recovered", WorldTests.BoxTitle());
                    output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 5");
                }
            }
            Assert.Equal(3, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.FLIGHT_COMPUTER));
            Assert.Equal("Mission accomplished", Object.FindObjectOfType<EndPannel>().TitleText.text);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ANewGameAtTheFirstDifficultyPlaysTheIntroChain()
        {
            using Session s = GameStart.NewGame(1);
            // Reads the Title text of the event panel on screen by its member name.
            string Title() => ((TMPro.TMP_Text)Player.Make.Get(Object.FindObjectOfType<UI_PannelEvent>(), "Title")).text;
            string output = GameStart.StartLog + s.RunLogged("frames 360");
            // At difficulty 1 the intro's first box shows after 360 frames, and its choice opens
            // the next one.
            Assert.Equal("Crash landing", Title());
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 20");
            Assert.Equal("The camera", Title());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheGuideUnlocksItsFirstTutorialAndReplaysItFromItsList()
        {
            using Session s = GameStart.NewGame(2);
            IAController ia = Singleton<IAController>.Access;
            string output = GameStart.StartLog + s.RunLogged("frames 450");
            // 450 frames are enough for the camera tutorial to unlock and its video panel to open
            // by itself.
            Assert.Contains(IAController.TUTO.CAMERA, ia.UnlockedTutoriels);
            Assert.True(ia.VideoPannel.activeSelf);
            // 200 more frames pass before the guide's symbol is clicked, which opens its selection
            // menu.
            output += s.RunLogged("frames 200\nclick /Canvas/HUD/IA/IASymbol\nframes 10");
            Assert.True(ia.SelectionMenu.activeSelf);
            Transform list = ia.ContentPannelListUnlockedTutoriels.transform;
            Assert.Equal("Camera", list.GetChild(0).GetComponentInChildren<TMPro.TMP_Text>().text);
            // The list's first button replays the same tutorial: the panel opens again with the
            // camera clip.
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
            // Adding resources completes the stock goal at once, before the panel is even opened,
            // while the cockpit repair stays incomplete.
            string output = GameStart.StartLog + s.RunLogged("call RessourceManager.AddHundrerRessources\nkey PannelVictory\nframes 5");
            Assert.True(quests.UniqueGoal(GOAL.STOCK_REPARATION_MAT).IsComplete);
            Assert.False(quests.UniqueGoal(GOAL.REPAIR_COCKPIT).IsComplete);
            VictoryConditionsPanel panel = Object.FindObjectOfType<VictoryConditionsPanel>();
            Assert.Equal("Escape", panel.ArtworkText.text);
            // Opening the quest's mission lists its 3 goals in order: the first, the carbon-fibre
            // stock, is ticked and the third is not.
            output += s.RunLogged("click /Canvas/Pannels/VictoryConditions(Clone)/LeftContent/Quest(Clone)/Mission(Clone)\nframes 40");
            GoalPrefab[] goals = panel.GoalsTransform.GetComponentsInChildren<GoalPrefab>();
            Assert.Equal(3, goals.Length);
            Assert.Contains("Stock carbon fibre", goals[0].Text.text);
            Assert.True(goals[0].CheckMark.gameObject.activeSelf);
            Assert.False(goals[2].CheckMark.gameObject.activeSelf);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheChecklistTicksTheLiftRideAndShowsTheNextGroup()
        {
            using Session s = WorldTests.Playing();
            UI_TaskListManager tasks = Singleton<UI_TaskListManager>.Access;
            Assert.Equal("Take the lift up to the station", Object.FindObjectOfType<UI_ItemTaskListController>().GetComponentInChildren<TMPro.TMP_Text>().text);
            MimeRia.Engine.AscenssorController lift = Object.FindObjectOfType<MimeRia.Engine.AscenssorController>();
            // The new game's first trip takes the cabin down to the terrain: the order waits for it,
            // the mouse resting on the lift (away from the screen's border, which scrolls the camera).
            string output = s.RunLogged("point 4.5 0 16\nframes 60\n" + WorldTests.Order(lift.transform.position) + "frames 450");
            Assert.True(Singleton<MimeRia.Character.CharacterManager>.Access.GetSelectedCharacter().InsideStation.Value);
            // Arriving inside the station moves the checklist to group 1, whose three rows are
            // compared in the order FindObjectsOfType returns them.
            Assert.Equal(1, tasks.CurrentGroup.Value);
            string[] rows = Object.FindObjectsOfType<UI_ItemTaskListController>().Select(r => r.GetComponentInChildren<TMPro.TMP_Text>().text).ToArray();
            Assert.Equal(new[] { "Open a crate", "Load oxygen into the station", "Take off an EVA suit" }, rows);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheRoadmapBoardOpensItsPopupAndItsButtonClosesIt()
        {
            using Session s = GameStart.NewGame(2);
            string output = GameStart.StartLog + s.RunLogged("frames 340\nclick /World/Station/HUB/Roadmap\nframes 2");
            Assert.Equal("Roadmap", WorldTests.BoxTitle());
            // The show command's printout goes into output, which is where the "Got it" label is
            // then found. The click closes the box, leaving no event panel.
            output += s.RunLogged("show /Canvas/Pannels/EventBox169(Clone)\nclick /Canvas/Pannels/EventBox169(Clone)/Choices/Choice(Clone)\nframes 5");
            Assert.Contains("Got it", output);
            Assert.Null(Object.FindObjectOfType<UI_PannelEvent>());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheOverlayShowsThePlayTimeAndTheVersion()
        {
            using Session s = GameStart.NewGame(2);
            string output = GameStart.StartLog + s.RunLogged("frames 400");
            UI_PreAlphaFPSDisclamer overlay = Singleton<UI_PreAlphaFPSDisclamer>.Access;
            Assert.Equal("TPSD ALPHA 1.0", overlay.TextNewVersion.text);
            // After 400 frames the timer's first field is still 0, while the second may be any
            // number.
            Assert.Matches(@"^0 : \d+$", overlay.Timer.text);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
