// Starts a running "Game" as the main menu does: its new-game values on DataManager, then the scene.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    public static class GameStart
    {
        static GameStart()
        {
            // The game saves with BinaryFormatter (as src/Game.csproj allows); the test host must allow it too.
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
        }

        /// <summary>What the game printed while NewGame loaded the scene.</summary>
        public static string StartLog { get; private set; }

        /// <summary>A session in a new game at that difficulty: "Game" loaded and its first frames run.</summary>
        public static Session NewGame(int difficulty = 1, bool skipTutorial = false)
        {
            Session session = new Session();
            StartLog = session.RunLogged("frames 1");
            PlayerPrefs.SetInt("AcceptedPrivacyPolicy", 1);
            DataManager data = Singleton<DataManager>.Access;
            data.IsNewGame = true;
            data.CurrentDifficultyLvl = difficulty;
            data.TutorielSkipped = skipTutorial;
            data.SaveToLoad = "";
            SceneManager.LoadScene("Game");
            StartLog += session.RunLogged("frames 2");
            return session;
        }

        /// <summary>Runs the commands and returns what they printed, the game's log lines included.</summary>
        public static string RunLogged(this Session session, string commands)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                string printed = session.Run(commands);
                return log + printed;
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
