/*
 * Drives a new game through the script interpreter's key, click, point, hold and call commands and
 * checks what the controls do to the time scale, the camera, the HUD, the panels, the
 * notifications and the highlighting of machines. Each test opens its own session from Started,
 * which waits out the start fade, and disposes it with using. Text reads the TMP_Text at a
 * hierarchy path, and PointAt turns a screen position into the ground point that the point command
 * takes. Several tests gather the RunLogged output and assert that it holds no [error] line.
 */
using System;
using System.IO;
using System.Linq;
using MimeRia.Camera;
using Player;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ControlsTests
    {
        /// <summary>A new game once its start fade is over: the clock runs and the HUD is shown (about 11 s).</summary>
        private static Session Started()
        {
            Session s = GameStart.NewGame(2);
            // Every test starts from here rather than from NewGame directly, because the clock,
            // the HUD buttons and the camera controls they use exist only once the fade is over.
            s.Run("frames 340");
            return s;
        }

        private static string Text(string path)
        {
            // If the object at the path has no TMP_Text, GetComponent gives null and reading .text
            // throws, so the test fails on this line.
            return Interpreter.Resolve(path).GetComponent<TMP_Text>().text;
        }

        [Fact]
        public void TheSpeedKeysAndPauseSetTheTimeScale()
        {
            using Session s = Started();
            string output = s.RunLogged("key numpad2");
            Assert.Equal(2f, Time.timeScale);
            output += s.RunLogged("key PauseAndResume");
            Assert.Equal(0f, Time.timeScale);
            // Space resumes at the speed set before the pause, 2 here, not at 1.
            output += s.RunLogged("key space");
            Assert.Equal(2f, Time.timeScale);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheHudSpeedButtonSetsTheSpeed()
        {
            using Session s = Started();
            // The focus is read before the click, so the last assert shows that pressing the HUD
            // button does not also pan the camera.
            Vector3 focus = CameraData.Access.SphCam.Value;
            s.Run("click /Canvas/HUD/Clock/Speed3\nframes 30");
            Assert.Equal(3f, Time.timeScale);
            Assert.Equal(focus, CameraData.Access.SphCam.Value);
        }

        [Fact]
        public void TheClockShowsTheHourAndBannersTheDay()
        {
            using Session s = Started();
            string output = s.RunLogged("call ClockController.SetHour 18.5\ncall ClockController.SetDay 3");
            // The hour 18.5 shows as 18:30, the fraction being a share of an hour: 0.5 × 60 = 30
            // minutes.
            Assert.Equal("18:30", Text("/Canvas/HUD/Clock/Hour"));
            Assert.Equal("Day 3", Text("/Canvas/HUD/Clock/Day"));
            // The banner spells the word with one Letter(Clone) per character; \r is removed so
            // the match works whichever line ending show uses.
            Assert.Contains("DayBanner\n  Title\n    Letter(Clone): D\n    Letter(Clone): a\n    Letter(Clone): y", s.Run("show /Canvas/DayBanner").Replace("\r", ""));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheCameraPansRotatesAndZoomsFromTheKeys()
        {
            using Session s = Started();
            CameraData data = CameraData.Access;
            // The checks only need d to move the focus past x 0.5, e to lift phi above -90, and
            // one ZoomInOut press to reach zoom level 2.
            s.Run("key d\nkey e\nkey ZoomInOut\nframes 10");
            Assert.True(data.SphCam.Value.x > 0.5f);
            Assert.True(data.Phi.Value > -90f);
            Assert.Equal(2, data.ZoomLevel.Value);
            Vector3 near = Camera.main.transform.position;
            // Two scroll-downs take the zoom from level 2 to 4, and the camera ends farther from
            // its focus than it was at level 2.
            s.Run("key scroll/down\nkey scroll/down\nframes 20");
            Assert.Equal(4, data.ZoomLevel.Value);
            Assert.True(Vector3.Distance(Camera.main.transform.position, data.SphCam.Value) > Vector3.Distance(near, data.SphCam.Value));
        }

        /// <summary>The `point` command that puts the mouse at that place on screen (over the ground).</summary>
        private static string PointAt(float x, float y)
        {
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(x, y, 0));
            // Solves origin.y + t·direction.y = 0 for t, which is where the ray meets the plane y
            // = 0; for example, origin y 10 and direction y -0.5 give t = 20. A ray parallel to
            // the ground, with direction.y 0, divides by zero and gives a point that is not
            // finite.
            Vector3 ground = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
            // Invariant formatting keeps a dot as the decimal separator under any current culture.
            return FormattableString.Invariant($"point {ground.x} {ground.y} {ground.z}");
        }

        [Fact]
        public void TheCursorAtTheScreenEdgeScrollsTheCamera()
        {
            using Session s = Started();
            // With the 1920x1080 screen, this puts the cursor at pixel (1915, 540), five pixels in
            // from the right edge at mid height; after 10 frames the focus must have passed x 1.
            s.Run(PointAt(Screen.width - 5, Screen.height / 2f) + "\nframes 10");
            Assert.True(CameraData.Access.SphCam.Value.x > 1f);
        }

        [Fact]
        public void MovingTheMouseWithTheMiddleButtonHeldTurnsAndTiltsTheCamera()
        {
            using Session s = Started();
            CameraData data = CameraData.Access;
            float phi = data.Phi.Value;
            float theta = data.Theta.Value;
            s.Run("hold middleButton\n" + PointAt(Screen.width / 2f + 100, Screen.height / 2f + 20) + "\nframes 60\nrelease middleButton");
            // The expected turn counts the drag as 100 px across and 20 px up from the screen
            // centre, each multiplied by RotationSensibilité, within 0.5. For example, a
            // sensibility of 0.2 gives +20 on phi and +4 on theta.
            Assert.Equal(phi + 100 * data.RotationSensibilité, data.Phi.Value, 0.5f);
            Assert.Equal(theta + 20 * data.RotationSensibilité, data.Theta.Value, 0.5f);
        }

        [Fact]
        public void TheLockKeyAndButtonToggleTheCameraLock()
        {
            using Session s = Started();
            // The key and the HUD button share one lock state: the key turns it on and the button
            // then turns it off.
            s.Run("key l");
            Assert.True(CameraData.Access.CameraLocked.Value);
            s.Run("click /Canvas/HUD/CameraButtons/CameraLock");
            Assert.False(CameraData.Access.CameraLocked.Value);
        }

        [Fact]
        public void AQuakeShakesTheCamera()
        {
            using Session s = Started();
            s.Run("call CameraController.ShakeCamera 2 8\nframes 15");
            // CameraShake is read through Make.Get and cast to Vector3; any nonzero value 15
            // frames after the call counts as a shake.
            Assert.NotEqual(Vector3.zero, (Vector3)Make.Get(CameraController.Access, "CameraShake"));
        }

        [Fact]
        public void TheInOutViewShowsTheInsideAndLiftsTheRoof()
        {
            using Session s = Started();
            // Tab and the InOutView button toggle the same view. After tab, both the button flag
            // and the shown inside are on, and GameObject.Find, which finds only active objects,
            // cannot find HubRoof. The click turns both off and the roof can be found again.
            s.Run("key tab\nframes 5");
            Assert.True(CameraData.Access.DisplayInsideBtn.Value);
            // The camera looks at the hub: its inside is shown.
            Assert.True(CameraData.Access.DisplayInside.Value);
            Assert.Contains("InOutView\n    In\n", s.Run("show /Canvas/HUD/CameraButtons").Replace("\r", ""));
            Assert.Null(GameObject.Find("HubRoof"));
            s.Run("click /Canvas/HUD/CameraButtons/InOutView");
            Assert.False(CameraData.Access.DisplayInsideBtn.Value);
            Assert.False(CameraData.Access.DisplayInside.Value);
            Assert.NotNull(GameObject.Find("HubRoof"));
        }

        [Fact]
        public void ThePanelHotkeysOpenTheCrewAndObjectivesPanelsAndEscapeClosesThem()
        {
            using Session s = Started();
            Assert.Contains("CrewQuarters(Clone)", s.Run("key c\nframes 5\nshow /Canvas/Pannels"));
            // Escape closes the crew panel that c opened; the objectives check then runs with that
            // panel already closed.
            Assert.DoesNotContain("CrewQuarters(Clone)", s.Run("key Escape\nframes 5\nshow /Canvas/Pannels"));
            Assert.Contains("VictoryConditions(Clone)", s.Run("key v\nframes 5\nshow /Canvas/Pannels"));
        }

        [Fact]
        public void TheScreenshotKeyWritesAFileOnTheDesktop()
        {
            using Session s = Started();
            string home = Environment.GetEnvironmentVariable("HOME");
            // HOME points at the session's data folder so that the Desktop special folder resolves
            // inside it on hosts where .NET derives it from HOME; the finally block restores HOME
            // even when an assert fails.
            Environment.SetEnvironmentVariable("HOME", s.DataFolder);
            try
            {
                Directory.CreateDirectory(Path.Combine(s.DataFolder, "Desktop"));
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // Set one second back so that a file stamped within the same second still counts,
                // while Pionners_ files left by earlier runs are filtered out.
                DateTime before = DateTime.UtcNow.AddSeconds(-1);
                s.Run("key f12");
                string[] made = Directory.GetFiles(desktop, "Pionners_*.jpg").Where(f => File.GetLastWriteTimeUtc(f) >= before).ToArray();
                Assert.Single(made);
                // Deleted so that the folder is left as it was found.
                File.Delete(made[0]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        [Fact]
        public void TheLockedCameraFollowsTheSelectedCharacterAsItWalks()
        {
            using Session s = Started();
            string output = s.RunLogged("key Selectchar1\nkey l\nframes 60\npoint 26 0 20\nkey Rightclick\nframes 300");
            Vector3 character = MimeRia.Character.CharacterManager.Access.GetSelectedCharacter().transform.position;
            Vector3 focus = CameraData.Access.SphCam.Value;
            // Only the ground-plane distance is compared, so the height of the focus against the
            // character's height plays no part.
            Assert.True(Vector2.Distance(new Vector2(character.x, character.z), new Vector2(focus.x, focus.z)) < 1f, $"focus {focus}, character {character}");
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AQuakeAlertNotificationCountsDownAndItsClickOpensTheEventBox()
        {
            using Session s = Started();
            string output = s.RunLogged("call SeismManager.NewSeism 8 10\nframes 120");
            string notification = s.Run("show /Canvas/Notifications");
            Assert.Contains("Compteur: 9", notification);
            output += s.RunLogged("click /Canvas/Notifications/Notification(Clone)\nframes 5");
            string box = s.Run("show /Canvas/Pannels/EventBox(Clone)");
            Assert.Contains("Title: Earthquake alert", box);
            Assert.Contains("Description: The seismograph has picked up a coming earthquake.", box);
            Assert.Contains("Choice(Clone)\n      Label: Understood", box.Replace("\r", ""));
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 5");
            Assert.DoesNotContain("EventBox(Clone)", s.Run("show /Canvas/Pannels"));
            // Choosing Understood closes the event box; after 300 more frames the notification
            // itself is gone as well.
            output += s.RunLogged("frames 300");
            Assert.DoesNotContain("Notification(Clone)", s.Run("show /Canvas/Notifications"));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheResourceBarCountsANewResourceUnfoldsAndFoldsWithItsArrow()
        {
            using Session s = Started();
            UI_ChildAnimationRessource bar = Object.FindObjectOfType<UI_ChildAnimationRessource>();
            string output = s.RunLogged("call RessourceManager.AddRessource WATER 7\nframes 30");
            Assert.Contains("7", Text("/Canvas/HUD/Ressources/List/WATER/Amount"));
            Assert.Contains("Note(Clone)", s.Run("show /Canvas/HUD/Ressources/List/WATER"));
            Assert.Equal(-40f, bar.RessourcesParent.anchoredPosition.y);
            // Right after the water comes in, the list sits at y -40. After the two arrow clicks
            // the bar must be closed: IsOpen is false, the list is back at y 0 and the first entry
            // has faded to alpha 0.
            output += s.RunLogged("click /Canvas/HUD/Ressources/Arrow\nframes 30\nclick /Canvas/HUD/Ressources/Arrow\nframes 100");
            Assert.False(bar.IsOpen.Value);
            Assert.Equal(0f, bar.RessourcesParent.anchoredPosition.y);
            Assert.Equal(0f, bar.Ressources[0].alpha);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void HoveringAMachineHighlightsItAndTheOverlayKeyHighlightsThemAll()
        {
            using Session s = Started();
            int selected = Singleton<GlobalRef>.Access.layerSelected;
            GameObject reactor = GameObject.Find("/World/Station/HUB/Reactor/Model");
            GameObject terminal = GameObject.Find("/World/Station/HUB/Terminal/Model");
            // A highlight shows as the Model child moving to layerSelected. Hovering puts only the
            // reactor there; after unhover, OverlayInformation puts every machine there, and a
            // second press takes the terminal off again.
            string output = s.RunLogged("hover /World/Station/HUB/Reactor");
            Assert.Equal(selected, reactor.layer);
            Assert.NotEqual(selected, terminal.layer);
            output += s.RunLogged("unhover /World/Station/HUB/Reactor\nkey OverlayInformation");
            Assert.Equal(selected, reactor.layer);
            Assert.Equal(selected, terminal.layer);
            output += s.RunLogged("key OverlayInformation");
            Assert.NotEqual(selected, terminal.layer);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheGameKeysAreIgnoredWhileTheConsoleIsOpen()
        {
            using Session s = Started();
            // Speed1 first pins the scale to 1, so a scale still at 1 after numpad3 shows that the
            // key was dropped while QuantumConsole was active; after Deactivate, the same key
            // gives 3.
            string output = s.RunLogged("click /Canvas/HUD/Clock/Speed1\ncall QuantumConsole.Activate\nkey numpad3");
            Assert.Equal(1f, Time.timeScale);
            output += s.RunLogged("call QuantumConsole.Deactivate\nkey numpad3");
            Assert.Equal(3f, Time.timeScale);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
