// The main menu's jobs, driven from the start as the player drives them.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MimeRia.Character;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// Prefix shared by the menu buttons; a child name such as NewGame is appended to form the
        /// path given to Interpreter.Resolve or to a click command.
        /// </summary>
        private const string Menu = "/Canvas/Menu/Buttons/";

        /// <summary>A session past the privacy consent, back on a fresh menu.</summary>
        /// <summary>Two saves made through DataManager, a second apart; then the menu again.</summary>
        private static void TwoSaves(Session session)
        {
            new GameObject("Clock").AddComponent<UI_PreAlphaFPSDisclamer>();
            Singleton<DataManager>.Access.SaveInFile("First", () => { });
            // Waiting just over a second gives the two saves different timestamps, so the load
            // panel's newest-first order is settled and its date comparison can be strict.
            Thread.Sleep(1100);
            Singleton<DataManager>.Access.SaveInFile("Second", () => { });
            // Reloading the main menu and running two frames lets the menu rebuild against the
            // saves just written, so Continue and Load exist where a fresh menu has neither.
            SceneManager.LoadScene("Main menu");
            session.Run("frames 2");
        }

        private static string Text(string path)
        {
            // A path that matches no object makes Resolve throw ArgumentException, and that
            // exception passes straight out of the assertion that called this helper.
            return Interpreter.Resolve(path).GetComponent<TMP_Text>().text;
        }

        [Fact]
        public void TheMenuOpensWithTheSavedSettingsAndNoSaveButtons()
        {
            using Session s = Session.Consented();
            // RunLogged returns the captured log, and the "[error]" marker is what every test
            // searches for; the first frame must log none.
            string output = s.RunLogged("frames 1");
            Assert.DoesNotContain("[error]", output);
            Assert.True(File.Exists(Path.Combine(s.DataFolder, "config.json")));
            // With vSync on, the expected target frame rate is -1; with it off, it is the
            // configured fps, so fps 60 with vSync off expects 60.
            Assert.Equal(Singleton<JsonManager>.Access.settingsData.video.vSync ? -1 : Singleton<JsonManager>.Access.settingsData.video.fps, Application.targetFrameRate);
            Assert.Equal("mimeria demo build V1.0", Text("/Canvas/Menu/Title"));
            Assert.NotNull(Interpreter.Resolve(Menu + "NewGame"));
            // With no saves yet, Continue and Load are absent, and absence is asserted through the
            // ArgumentException Resolve throws for a missing path.
            Assert.Throws<ArgumentException>(() => Interpreter.Resolve(Menu + "Continue"));
            Assert.Throws<ArgumentException>(() => Interpreter.Resolve(Menu + "Load"));
        }

        [Fact]
        public void AcceptingThePrivacyPolicyShowsTheMenuOnTheNextStart()
        {
            using Session s = new Session();
            // A plain Session has not consented yet, so its first frame shows the consent panel
            // and not the menu buttons.
            s.Run("frames 1");
            Assert.Throws<ArgumentException>(() => Interpreter.Resolve(Menu + "NewGame"));
            s.RunLogged("click /Canvas/Menu/Consent/Accept");
            // Accepting goes straight on to LoadingScreen and does not return to the menu.
            Assert.Equal("LoadingScreen", s.Run("scene").Trim());
            // Calling Program.Start again on the same data folder acts as the next start; the
            // stored consent must bring the buttons back and keep the consent panel away.
            Program.Start(s.DataFolder);
            s.Run("frames 1");
            Assert.NotNull(Interpreter.Resolve(Menu + "NewGame"));
            Assert.Throws<ArgumentException>(() => Interpreter.Resolve("/Canvas/Menu/Consent"));
        }

        [Fact]
        public void ANewGameAtTheChosenDifficultyGoesThroughTheLoadingScreenAndTheIntro()
        {
            using Session s = Session.Consented();
            string output = s.RunLogged("click " + Menu + "NewGame");
            // The difficulty panel holds three choices, and the one marked #2 is shown as still
            // locked.
            Assert.Equal(3, Interpreter.Resolve("/Canvas/Menu/DifficultyPanel/Choices").transform.childCount);
            Assert.Equal("Normal (finish a game to unlock)", Text("/Canvas/Menu/DifficultyPanel/Choices/Difficulty(Clone)#2/Label"));
            // Picking the choice marked #1 and launching sets CurrentDifficultyLvl to 1 and marks
            // a new game; the five frames let the switch to LoadingScreen happen before the scene
            // is read.
            output += s.RunLogged("click /Canvas/Menu/DifficultyPanel/Choices/Difficulty(Clone)#1\nclick /Canvas/Menu/DifficultyPanel/Launch\nframes 5");
            Assert.Equal(1, Singleton<DataManager>.Access.CurrentDifficultyLvl);
            Assert.True(Singleton<DataManager>.Access.IsNewGame);
            Assert.Equal("LoadingScreen", s.Run("scene").Trim());
            // Space leaves the loading screen for Intro.
            output += s.RunLogged("key Space\nframes 3");
            Assert.Equal("Intro", s.Run("scene").Trim());
            // 110 presses of CloseCurrentPannel step through the intro until Game loads; the log
            // from every stage is collected in output and checked once at the end.
            output += s.RunLogged(string.Join("\n", Enumerable.Repeat("key CloseCurrentPannel", 110)) + "\nframes 3");
            Assert.Equal("Game", s.Run("scene").Trim());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TwitchModeStartsANewGameAtDifficultyZeroWithoutThePanel()
        {
            using Session s = Session.Consented();
            // With the Twitch toggle on, NewGame skips the difficulty panel and starts at
            // difficulty 0.
            s.Run("click " + Menu + "TwitchToggle\nclick " + Menu + "NewGame");
            Assert.Equal(0, Singleton<DataManager>.Access.CurrentDifficultyLvl);
            Assert.Equal("LoadingScreen", s.Run("scene").Trim());
        }

        [Fact]
        public void TheThreeChosenSurvivorsAreTheOnesSelectedForTheGame()
        {
            using Session s = Session.Consented();
            string output = s.RunLogged("click " + Menu + "Survivors\nframes 1");
            const string choices = "/Canvas/Menu/Survivors/Choices/Survivor(Clone)#";
            // Four picks are made for three slots, so one earlier pick does not survive; the
            // assertions below fix which three remain and in what order.
            output += s.RunLogged("click " + choices + "1\nclick " + choices + "3\nclick " + choices + "5\nclick " + choices + "2");
            Assert.Equal("Hailey Williams", Text("/Canvas/Menu/Survivors/Slot2/Name"));
            Assert.Equal("Leo Virtanen", Text("/Canvas/Menu/Survivors/Slot3/Name"));
            output += s.RunLogged("click /Canvas/Menu/Survivors/Start");
            Assert.DoesNotContain("[error]", output);
            // The check reads CharData in its own order, keeps only characters flagged
            // SelectedForGame, and compares Stats.Name, a shorter name than the one shown in the
            // slot.
            Assert.Equal(new[] { "Foster", "Williams", "Virtanen" },
                Singleton<DataManager>.Access.CharData.Where(c => c.SelectedForGame).Select(c => c.CharSO.Stats.Name));
            Assert.Equal("LoadingScreen", s.Run("scene").Trim());
        }

        /// <summary>Runs the program as `dotnet run --project player -- --data DIR` reading those lines.</summary>
        private static string Play(string data, string input)
        {
            // Console input and output are process-wide, so the originals are kept and restored in
            // finally even if Main throws; otherwise later tests would read the spent script and
            // write into this writer.
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(printed);
            try
            {
                // Main reads its commands line by line from the redirected input, and everything
                // it prints is returned for the caller to search.
                Program.Main(new[] { "--data", data });
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
            }
            return printed.ToString();
        }

        [Fact]
        public void AfterTheFirstGameIsQuitARestartWakesASurvivorChosenInTheMenu()
        {
            using Session s = new Session();
            // Script from the loading screen through the intro into the game, holding
            // CloseCurrentPannel for 110 frames; both runs reuse it.
            const string intro = "frames 5\nkey Space\nframes 3\nhold CloseCurrentPannel\nframes 110\nrelease CloseCurrentPannel\nframes 30\n";
            // The first run accepts consent, plays through the intro and quits, leaving its data
            // in the folder the second run starts from.
            Play(s.DataFolder, "click /Canvas/Menu/Consent/Accept\n" + intro + "quit");
            const string choices = "/Canvas/Menu/Survivors/Choices/Survivor(Clone)#";
            // The second run picks survivors 2, 4 and 5, starts, goes through the intro, selects a
            // character, presses c and prints the panels.
            string output = Play(s.DataFolder, "click " + Menu + "Survivors\nclick " + choices + "2\nclick " + choices + "4\nclick " + choices + "5\nclick /Canvas/Menu/Survivors/Start\n"
                + intro + "key Selectchar1\nkey c\nframes 5\nshow /Canvas/Pannels");
            // Single requires exactly one printed FullName line; none or several fail the test.
            string woken = output.Split('\n').Single(l => l.Contains("FullName: ")).Trim();
            // Any one of the three chosen survivors is accepted as the one woken.
            Assert.Contains(woken, new[] { "FullName: Ryan Stephenson", "FullName: Jonas Lindqvist", "FullName: Leo Virtanen" });
        }

        [Fact]
        public void TheSkipTutorialToggleSetsDataManager()
        {
            using Session s = Session.Consented();
            // A set command writes a value to a control; setting the toggle to true must reach
            // DataManager.TutorielSkipped.
            s.Run("set " + Menu + "SkipTutorial true");
            Assert.True(Singleton<DataManager>.Access.TutorielSkipped);
        }

        [Fact]
        public void OnlyTheFirstGameLaunchesStraightAway()
        {
            using Session s = Session.Consented();
            // Without the profile's FirstGame flag the call leaves the scene on Main menu; once
            // PlayerProfile["FirstGame"] is true the same call loads LoadingScreen.
            s.Run("call MainMenuManager.LaunchGameIfNewGame");
            Assert.Equal("Main menu", s.Run("scene").Trim());
            Singleton<ProfileManager>.Access.PlayerProfile["FirstGame"] = true;
            s.Run("call MainMenuManager.LaunchGameIfNewGame");
            Assert.Equal("LoadingScreen", s.Run("scene").Trim());
        }

        [Fact]
        public void TheLoadPanelListsTheSavesNewestFirstAndLoadsOneAfterTwoConfirms()
        {
            using Session s = Session.Consented();
            TwoSaves(s);
            // Raising DataManager.version after saving shows that each row keeps the version
            // stored in its save, 1.0, not the current one.
            Singleton<DataManager>.Access.version = "1.1";
            string output = s.RunLogged("click " + Menu + "Load");
            const string rows = "/Canvas/Menu/LoadPanel/Scroll/Viewport/Content/Save(Clone)#";
            Assert.Equal("Second", Text(rows + "1/Name"));
            Assert.Equal("First", Text(rows + "2/Name"));
            // A save made seconds after starting shows zero hours and zero minutes of play time.
            Assert.Equal("00h:00m", Text(rows + "1/PlayTime"));
            Assert.Equal("1.0", Text(rows + "1/Version"));
            Assert.True(DateTime.Parse(Text(rows + "1/Date")) > DateTime.Parse(Text(rows + "2/Date")));
            // Loading from the panel needs two Apply clicks, after which the older save, First, is
            // queued and the game is not new.
            output += s.RunLogged("click " + rows + "2/Load\nclick /Canvas/ConfirmPanel(Clone)/Apply\nclick /Canvas/ConfirmPanel(Clone)/Apply");
            Assert.DoesNotContain("[error]", output);
            Assert.Equal("LoadingScreen", s.Run("scene").Trim());
            Assert.False(Singleton<DataManager>.Access.IsNewGame);
            Assert.Equal("First", Singleton<DataManager>.Access.SaveToLoad);
        }

        [Fact]
        public void ContinueLoadsTheLastPlayedSave()
        {
            using Session s = Session.Consented();
            TwoSaves(s);
            // Continue takes the save with the latest time, Second, after a single Apply.
            s.Run("click " + Menu + "Continue\nclick /Canvas/Menu/ConfirmPanel(Clone)/Apply");
            Assert.Equal("LoadingScreen", s.Run("scene").Trim());
            Assert.Equal("Second", Singleton<DataManager>.Access.SaveToLoad);
            // A save file that holds a kind of value that the game never saves is refused.
            using (FileStream file = File.Create(DataManager.GetSavePath() + "Save9.pioneers"))
            {
                // The dictionary's SaveName holds a StringBuilder rather than a string, and
                // LoadFromFile must throw SerializationException when it reads this file.
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, new System.Collections.Generic.Dictionary<string, object> { ["SaveName"] = new System.Text.StringBuilder("Third") });
            }
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Singleton<DataManager>.Access.LoadFromFile("Save9.pioneers"));
        }

        [Fact]
        public void DeletingASaveRemovesBothFilesOnlyOnceConfirmed()
        {
            using Session s = Session.Consented();
            TwoSaves(s);
            string saves = DataManager.GetSavePath();
            const string row = "/Canvas/Menu/LoadPanel/Scroll/Viewport/Content/Save(Clone)#2/";
            s.Run("click " + Menu + "Load\nclick " + row + "Delete\nclick /Canvas/ConfirmPanel(Clone)/Cancel");
            // After Cancel all five files remain: both saves with their meta files, plus the
            // profile's meta file.
            Assert.Equal(5, Directory.GetFiles(saves).Length);
            s.Run("click " + row + "Delete\nclick /Canvas/ConfirmPanel(Clone)/Apply");
            // After Apply, the chosen row's save and its .pioneersmeta are both gone, leaving
            // these three files in name order.
            Assert.Equal(new[] { "Profile.pioneersmeta2", "Save1.pioneers", "Save1.pioneersmeta" }, Directory.GetFiles(saves).Select(Path.GetFileName).OrderBy(n => n));
            // Deleting a save keeps the player on the main menu.
            Assert.Equal("Main menu", s.Run("scene").Trim());
        }

        [Fact]
        public void TheCreditsScrollThenReturnToTheMenu()
        {
            using Session s = Session.Consented();
            // After 100 frames the credits scene is running; after 250 more it has returned to the
            // menu by itself.
            s.Run("click " + Menu + "Credits\nframes 100");
            Assert.Equal("Credits", s.Run("scene").Trim());
            s.Run("frames 250");
            Assert.Equal("Main menu", s.Run("scene").Trim());
            // CloseCurrentPannel ends the credits early, and one frame later the menu is back.
            s.Run("click " + Menu + "Credits\nkey CloseCurrentPannel\nframes 1");
            Assert.Equal("Main menu", s.Run("scene").Trim());
        }

        [Fact]
        public void ExitQuits()
        {
            using Session s = Session.Consented();
            s.Run("click " + Menu + "Exit");
            // Exit is observed through Host.QuitRequested.
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void EachLinkOpensItsAddress()
        {
            using Session s = Session.Consented();
            // The buttons are clicked in turn, and each opened address is logged as a line
            // starting with [url], so the expected list follows the click order; the first and
            // last buttons share an address.
            string output = s.RunLogged(string.Join("\n", new[] { "Discord", "Steam", "WebSite", "ReportBug", "TwitchDoc", "BugBoard", "News" }.Select(b => "click " + Menu + b)));
            Assert.Equal(new[]
            {
                "[url] https://discord.gg/placeholder-invite",
                "[url] https://store.steampowered.com/app/STEAM_APP_ID/",
                "[url] http://game-site.example/",
                "[url] https://discord.gg/placeholder-bug-report",
                "[url] http://game-site.example/share/twitch-en.html",
                "[url] https://discord.com/channels/000000000000000000/000000000000000000",
                "[url] https://discord.gg/placeholder-invite",
            }, output.Split('\n').Where(l => l.StartsWith("[url]")).Select(l => l.Trim()));
        }

        [Fact]
        public void TheTwitchToggleAndSubGoalSliderSetTwitchManager()
        {
            using Session s = Session.Consented();
            // The sub-goal button is clicked before its slider is set to 12, and the value must
            // reach TwitchManager.SubGoals with the mode switched on.
            s.Run("click " + Menu + "TwitchToggle\nclick " + Menu + "TwitchSubGoal\nset " + Menu + "TwitchSubGoal/Slider 12");
            Assert.True(Singleton<TwitchManager>.Access.TwitchModeOn);
            Assert.Equal(12, Singleton<TwitchManager>.Access.SubGoals);
        }
    }
}
