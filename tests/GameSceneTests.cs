// The "Game" scene's jobs: a new game runs, the pause menu saves and leaves, a save loaded from the
// main menu gives back the saved state.
using System.IO;
using System.Linq;
using MimeRia.Character;
using MimeRia.Clock;
using Player;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts its own game through GameStart.NewGame and drives it with Session command
    /// scripts, then checks game singletons and UI texts. Failures rest on the captured output. Any
    /// "[error]" line the game printed fails the test.
    /// </summary>
    public class GameSceneTests
    {
        /// <summary>
        /// Path prefix for the pause panel's children. It ends in a slash so that names such as
        /// "Buttons/Save" append directly.
        /// </summary>
        private const string Pause = "/Canvas/OptionPannel(Clone)/";

        /// <summary>
        /// xUnit's per-test output sink. The tests write the whole game log to it so that a failed
        /// assert can be traced.
        /// </summary>
        private readonly ITestOutputHelper log;

        public GameSceneTests(ITestOutputHelper log)
        {
            this.log = log;
        }

        /// <summary>
        /// The 600 frames let the intro box come up, and Escape closes it. The clock only advances
        /// after that, so the later hour and played-time ranges depend on that order.
        /// </summary>
        [Fact]
        public void ANewGameRunsTwoMinutes()
        {
            using Session s = GameStart.NewGame();
            // The intro box (the tutorial at this difficulty) pauses the game until it is closed.
            string output = GameStart.StartLog + s.RunLogged("frames 600\nkey Escape\nframes 3600");
            // The log is written before any assert, so it is kept even when an assert below
            // throws.
            log.WriteLine(output);
            Assert.DoesNotContain("[error]", output);
            // An alpha of 0 on the start fade image means the opening fade has fully cleared.
            Assert.Equal(0, Interpreter.Resolve("/Canvas/StartFade").GetComponent<UnityEngine.UI.Image>().color.a);
            ControllerChar survivor = Singleton<CharacterManager>.Access.GetAllCharAlive().Single();
            Assert.Equal("Foster", survivor.RefCharDesign.Stats.Name);
            Assert.True(Singleton<DataManager>.Access.DataClass.Count > 50);
            Assert.InRange(Singleton<ClockController>.Access.Hour.Value, 2.4f, 2.6f);
            Assert.InRange(Singleton<UI_PreAlphaFPSDisclamer>.Access.SecondEllapsed.Value, 120f, 130f);

            int day = Singleton<ClockController>.Access.Day.Value;
            // Setting the hour to 23.99 puts the clock just short of midnight, and 30 frames carry
            // it over the day boundary.
            output = s.RunLogged("call ClockController.SetHour 23.99\nframes 30");
            Assert.Equal(day + 1, Singleton<ClockController>.Access.Day.Value);
            // The HUD label is "Day " plus the number, so day 1 before the rollover expects "Day
            // 2".
            Assert.Equal("Day " + (day + 1), Interpreter.Resolve("/Canvas/HUD/Clock/Day").GetComponent<TMPro.TMP_Text>().text);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ThePauseMenuSavesToTheCurrentSlotAndAsksBeforeOverwritingAnother()
        {
            using Session s = GameStart.NewGame();
            // Escape first closes the intro box, and the second Escape opens the pause panel. Save
            // then writes to the current slot, named "MimeRia1" in a new game.
            string output = s.RunLogged("frames 600\nkey Escape\nframes 10\nkey Escape\nframes 2\nclick " + Pause + "Buttons/Save\nframes 2");
            // The path is joined to file names by plain concatenation, so it must already end with
            // a separator.
            string saves = DataManager.GetSavePath();
            Assert.Equal("MimeRia1", Singleton<DataManager>.Access.SaveToLoad);
            // Each save is a pair of files: the game data in .pioneers and its listing data in
            // .pioneersmeta.
            Assert.True(File.Exists(saves + "Save0.pioneers") && File.Exists(saves + "Save0.pioneersmeta"));
            Assert.Equal("Save the game", Interpreter.Resolve(Pause + "ConfirmPanel(Clone)/Title").GetComponent<TMPro.TMP_Text>().text);

            // The saves list newest first, to the second: the next one is made a second later.
            System.Threading.Thread.Sleep(1100);
            // Apply closes the confirm panel. SaveAs with the name "Base" then makes a second save
            // and makes it the current one.
            output += s.RunLogged("click " + Pause + "ConfirmPanel(Clone)/Apply\nframes 2\nclick " + Pause + "Buttons/SaveAs\nset " + Pause + "SavePanel/Name Base\nclick " + Pause + "SavePanel/Save\nframes 2");
            Assert.Equal("Base", Singleton<DataManager>.Access.SaveToLoad);
            // With the list newest first, entry #2 is the older "MimeRia1" save. Overwriting it
            // asks for confirmation and makes it current again.
            output += s.RunLogged("click " + Pause + "SavePanel/Scroll/Viewport/Content/Save(Clone)#2/Overwrite\nframes 2\nclick /Canvas/ConfirmPanel(Clone)/Apply\nframes 2");
            log.WriteLine(output);
            Assert.Equal("MimeRia1", Singleton<DataManager>.Access.SaveToLoad);
            // Two saves of two files each. The overwrite replaced files instead of adding a third
            // pair.
            Assert.Equal(4, Directory.GetFiles(saves, "Save*").Length);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ThePauseMenuRestartsEndsTheMissionAndQuits()
        {
            // A fresh game for each branch, paused the same way, because each menu action below
            // leaves the scene.
            static Session Paused()
            {
                Session session = GameStart.NewGame();
                session.Run("frames 600\nkey Escape\nframes 10\nkey Escape\nframes 2");
                return session;
            }
            using (Session s = Paused())
            {
                // Restart goes through the loading screen and leaves the new-game flag set, so the
                // reload starts a new game.
                s.Run("click " + Pause + "Buttons/Restart\nframes 2");
                Assert.Equal("LoadingScreen", s.Run("scene").Trim());
                Assert.True(Singleton<DataManager>.Access.IsNewGame);
            }
            using (Session s = Paused())
            {
                s.Run("click " + Pause + "Buttons/EndMission\nframes 2");
                Assert.Equal("Main menu", s.Run("scene").Trim());
                // Ending the mission clears the save to load, so the main menu holds no pending
                // load.
                Assert.Equal("", Singleton<DataManager>.Access.SaveToLoad);
            }
            using (Session s = Paused())
            {
                // No frames are run after Quit; the test only checks that the host recorded the
                // quit request.
                s.Run("click " + Pause + "Buttons/Quit");
                Assert.True(Host.QuitRequested);
            }
        }

        [Fact]
        public void ASaveLoadedFromTheMenuGivesBackTheSavedState()
        {
            using Session s = GameStart.NewGame();
            // The intro is closed and then 600 frames pass so that the save holds a running game,
            // not a start state.
            string output = s.RunLogged("frames 600\nkey Escape\nframes 600");
            RessourceManager ressources = Singleton<RessourceManager>.Access;
            // A distinct value that a new game would not produce, so the load can be checked
            // against it.
            ressources.RessourceByType(RESSOURCES.CARBON).Amount.Value = 42;
            ControllerChar survivor = Singleton<CharacterManager>.Access.GetAllChar().Single();
            // Hunger keeps draining after the load, which is why the check below accepts a range
            // from 32.5 up to the saved 33.
            survivor.GetJauge(JAUGE.HUNGER).Jauge.Value = 33;
            // The order that the second pod's "inspect" button gives (walk there, then inspect).
            GameScene.Pods.SecondSurvivalPOD.SetStateByIndex(survivor, 1).Invoke();
            // Then a walk queued behind it, as in programming mode.
            Vector3 target = survivor.transform.position + new Vector3(3, 0, 0);
            // Queued behind the inspect order, so the saved state list ends with this walk.
            survivor.SetMoveTo(survivor, target, true, true);
            // Two frames let the queued orders take effect before the pause menu saves them.
            output += s.RunLogged("frames 2\nkey Escape\nframes 2\nclick " + Pause + "Buttons/Save\nframes 2");
            float hour = Singleton<ClockController>.Access.Hour.Value;
            float played = Singleton<UI_PreAlphaFPSDisclamer>.Access.SecondEllapsed.Value;
            Vector3 position = survivor.transform.position;
            int buffs = survivor.CharBuff.Count;
            // One entry per queued state: the target index of its first action. Order and count
            // must both survive the load.
            int[] orders = survivor.States.Select(st => st.Actions[0].ActionTargetIndex).ToArray();
            // The engine count after the load is compared with this one, to catch engines created
            // twice.
            int engines = Object.FindObjectsOfType<MimeRia.Engine.ControllerEngine>().Length;

            // The save list holds only this save, so the unindexed Save(Clone) is the one just
            // written. Space is pressed after the load.
            output += s.RunLogged("click " + Pause + "Buttons/EndMission\nframes 3\nclick /Canvas/Menu/Buttons/Load\n" +
                "click /Canvas/Menu/LoadPanel/Scroll/Viewport/Content/Save(Clone)/Load\nclick /Canvas/ConfirmPanel(Clone)/Apply\nframes 5\nkey Space\nframes 3");
            log.WriteLine(output);
            Assert.Equal("Game", s.Run("scene").Trim());
            Assert.False(Singleton<DataManager>.Access.IsNewGame);
            Assert.DoesNotContain("[error]", output);
            Assert.Equal(42, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.CARBON));
            // Only a few frames run after the load, so the hour may have moved by at most 0.01.
            Assert.InRange(Singleton<ClockController>.Access.Hour.Value, hour, hour + 0.01f);
            Assert.InRange(Singleton<UI_PreAlphaFPSDisclamer>.Access.SecondEllapsed.Value, played, played + 1);
            ControllerChar loaded = Singleton<CharacterManager>.Access.GetAllChar().Single();
            Assert.Equal("Foster", loaded.RefCharDesign.Stats.Name);
            Assert.Equal(position, loaded.transform.position);
            Assert.InRange(loaded.GetJauge(JAUGE.HUNGER).Jauge.Value, 32.5f, 33f);
            // The rock, never split, stands whole.
            Assert.True(Object.FindObjectOfType<DestructibleAssetController>().IsIntact);
            Assert.Equal(buffs, loaded.CharBuff.Count);
            // Forty frames let the loaded orders be rebuilt before they are compared with the
            // saved ones.
            output += s.RunLogged("frames 40");
            Assert.Equal(orders, loaded.States.Select(st => st.Actions[0].ActionTargetIndex).ToArray());
            Assert.Equal(target, loaded.States.Last().Actions[0].Destination);
            // Two queued destinations: the walk to the pod and the walk added behind it.
            Assert.Equal(2, loaded.MoveToDestination.Count);
            Assert.DoesNotContain("[error]", output);
            Assert.Equal(engines, Object.FindObjectsOfType<MimeRia.Engine.ControllerEngine>().Length);
        }
    }
}
