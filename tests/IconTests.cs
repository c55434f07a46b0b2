/*
 * Checks icons, cursors, tooltips and HUD buttons in new difficulty-2 games, each after 340
 * settling frames. The tests steer the pointer with `point` commands built by PointAtScreen, which
 * turns a screen pixel into the ground point under it. That lets a spot such as the right edge or
 * the screen centre be reached whatever the camera shows. State the tests need, such as the
 * bubble's layout and the last cursor, is read by member name through Player.Make.Get. Each test's
 * log must hold no "[error]" line.
 */
using System;
using System.Linq;
using MimeRia.Camera;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's icons and cursor look, each driven from a new game by the player's commands.</summary>
    public class IconTests
    {
        /// <summary>The `point` command for the ground point under that screen pixel.</summary>
        private static string PointAtScreen(float x, float y)
        {
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(x, y, 0));
            // The camera ray is intersected with the ground plane y = 0, and the factor -origin.y
            // / direction.y is the distance along the ray to that plane. For an origin at height
            // 10 and a direction with y = -0.5 the factor is 20, and origin + 20 × direction has y
            // = 0. This assumes a camera looking down, so that direction.y is negative.
            Vector3 ground = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
            // Invariant formatting writes decimal points whatever the host culture, so the
            // command's numbers read the same on every machine.
            return FormattableString.Invariant($"point {ground.x} {ground.y} {ground.z}");
        }

        [Fact]
        public void TheStationIconComesAfterThreeRealMinutesShowsOnlyWithTheStationOffScreenAndItsClickTurnsTheInsideViewOn()
        {
            using Session s = GameStart.NewGame(2);
            s.Run("frames 340");
            // Real time (WaitForSecondsRealtime): game speed does not shorten it; 180 s are 5400 frames from the start.
            string output = s.RunLogged("frames 5000");
            // 340 + 5000 = 5340 frames is short of the 5400, so no icon exists yet. After 100 more
            // frames, at 5440, the first child is there.
            Assert.Equal(0, GameObject.Find("BorderIconesManager").transform.childCount);
            output += s.RunLogged("frames 100");
            GameObject icon = GameObject.Find("BorderIconesManager").transform.GetChild(0).gameObject;
            // The icon's first child stays inactive while the station is on screen. The pointer
            // then rests 5 pixels from the right edge for 90 frames, which scrolls the view, and
            // goes back to the centre, after which the child is active.
            Assert.False(icon.transform.GetChild(0).gameObject.activeSelf);
            output += s.RunLogged(PointAtScreen(Screen.width - 5, Screen.height / 2) + "\nframes 90\n" + PointAtScreen(Screen.width / 2, Screen.height / 2));
            Assert.True(icon.transform.GetChild(0).gameObject.activeSelf);
            output += s.RunLogged("click /Canvas/BorderIconesManager/IconCircle(Clone)\nframes 90");
            Assert.True(CameraData.Access.DisplayInsideBtn.Value);
            // The camera goes on until it is centred on the station on both axes.
            Vector3 station = MimeRia.Room.StationManager.Access.transform.position;
            // The camera must be within 0.01 units of the station on x and z; its height is not
            // checked.
            Assert.InRange(CameraData.Access.SphCam.Value.x, station.x - 0.01f, station.x + 0.01f);
            Assert.InRange(CameraData.Access.SphCam.Value.z, station.z - 0.01f, station.z + 0.01f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheCursorTurnsToTheActionCursorOverTheReactorAndToTheBorderArrowAtTheScreenEdge()
        {
            using Session s = GameStart.NewGame(2);
            s.Run("frames 340");
            // The hover command targets the reactor while the pointer sits mid-screen, away from
            // the border.
            string output = s.RunLogged(PointAtScreen(Screen.width / 2, Screen.height / 2) + "\nhover /World/Station/HUB/Reactor\nframes 2");
            Assert.Equal("CursorAction", CursorName());
            output += s.RunLogged("unhover /World/Station/HUB/Reactor\n" + PointAtScreen(Screen.width - 5, Screen.height / 2) + "\nframes 2");
            Assert.Equal("CursorBorderRight", CursorName());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheBrokenRobotGetsAWorldIconWhoseClickOpensItsActionMenu()
        {
            using Session s = GameStart.NewGame(2);
            s.Run("frames 340");
            // Breaking the robot is what makes the danger icon appear in the world icon layer.
            string output = s.RunLogged("call ConstructionRobot.BreakCalranex true\nframes 5");
            Assert.Contains("DangerIcon(Clone)", s.Run("show /Canvas/UIWorldManager"));
            output += s.RunLogged("click /Canvas/UIWorldManager/DangerIcon(Clone)\nframes 10");
            Assert.Contains("Label: Repair the construction robot", s.Run("show /Canvas/ActionMenu(Clone)"));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void HoveringAQuestGaugeShowsItsPercentInTheBubble()
        {
            using Session s = GameStart.NewGame(2);
            s.Run("frames 340");
            // The first quest (escape) has none of its missions done yet.
            string output = s.RunLogged("key PannelVictory\nframes 5\nhover /Canvas/Pannels/VictoryConditions(Clone)/LeftContent/Quest(Clone)/Tooltip\nframes 10");
            InfoBulleV2 bubble = Singleton<InfoBulleV2>.Access;
            // The bubble's VerticalLayout member is read by name. It must be active in the
            // hierarchy while the gauge is hovered and inactive itself once it is unhovered.
            GameObject lines = ((Component)Player.Make.Get(bubble, "VerticalLayout")).gameObject;
            Assert.True(lines.activeInHierarchy);
            Assert.Contains("0%", string.Join(" ", bubble.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text)));
            output += s.RunLogged("unhover /Canvas/Pannels/VictoryConditions(Clone)/LeftContent/Quest(Clone)/Tooltip\nframes 2");
            Assert.False(lines.activeSelf);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AStationButtonWidensOnHoverAndItsClickOpensTheObjectivesAndFoldsIt()
        {
            using Session s = GameStart.NewGame(2);
            s.Run("frames 340");
            string output = s.RunLogged("hover /Canvas/HUD/StationManagement/Objectives\nframes 15");
            RectTransform button = (RectTransform)GameObject.Find("StationManagement").transform.Find("Objectives");
            // The button is 64 wide at rest, 170 after 15 hover frames and 64 again once clicked,
            // each within 1 unit.
            Assert.Equal(170, button.sizeDelta.x, 1);
            output += s.RunLogged("click /Canvas/HUD/StationManagement/Objectives\nframes 15");
            Assert.Contains("VictoryConditions(Clone)", s.Run("show /Canvas/Pannels"));
            Assert.Equal(64, button.sizeDelta.x, 1);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheShortcutButtonsTintShowTheirHelpSelectTheViewAndOpenTheirPanels()
        {
            using Session s = GameStart.NewGame(2);
            s.Run("frames 340");
            const string Row = "/Canvas/HUD/Shortcuts/";
            string output = s.RunLogged("hover " + Row + "Help\nframes 30");
            Assert.Contains("Right-click a machine", string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text)));
            output += s.RunLogged("unhover " + Row + "Help\nhover " + Row + "Crew");
            // Hovering tints the Crew button yellow and unhovering returns it to black, with no
            // frames run between.
            Assert.Equal(Color.yellow, Player.Interpreter.Resolve(Row + "Crew").GetComponent<UnityEngine.UI.Image>().color);
            output += s.RunLogged("unhover " + Row + "Crew");
            Assert.Equal(Color.black, Player.Interpreter.Resolve(Row + "Crew").GetComponent<UnityEngine.UI.Image>().color);

            // The view pair is a radio group: Outside is selected at start, Inside takes the selection.
            Assert.False(CameraData.Access.DisplayInsideBtn.Value);
            output += s.RunLogged("click " + Row + "Inside");
            Assert.True(CameraData.Access.DisplayInsideBtn.Value);
            // Selecting Inside greys the Outside button, the other half of the pair.
            Assert.Equal(Color.gray, Player.Interpreter.Resolve(Row + "Outside").GetComponent<UnityEngine.UI.Image>().color);

            // Each panel is looked up under /Canvas/Pannels except the options, which are found
            // directly under /Canvas.
            output += s.RunLogged("click " + Row + "Crew\nframes 2");
            Assert.Contains("CrewQuarters(Clone)", s.Run("show /Canvas/Pannels"));
            output += s.RunLogged("click " + Row + "Objectives\nframes 20");
            Assert.Contains("VictoryConditions(Clone)", s.Run("show /Canvas/Pannels"));
            output += s.RunLogged("click " + Row + "Options\nframes 20");
            Assert.Contains("OptionPannel(Clone)", s.Run("show /Canvas"));
            Assert.DoesNotContain("[error]", output);
        }

        /// <summary>The image InputManager last gave Cursor.SetCursor.</summary>
        private static string CursorName()
        {
            (Texture2D image, Vector3 hotspot) = ((Texture2D, Vector3))Player.Make.Get(Singleton<InputManager>.Access, "_currentCursor");
            // Returns the texture's name, which the cursor test compares with names such as
            // CursorAction and CursorBorderRight.
            return image.name;
        }
    }
}
