// Drives the player as a person does: starts it on a fresh data folder and feeds it typed commands.
using System;
using System.IO;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class Session : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly Interpreter interpreter;

        public Session()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = null;
            UnityEngine.Random.InitState(0);
            Program.Start(DataFolder);
            interpreter = new Interpreter(output);
        }

        public string DataFolder { get; }

        /// <summary>A player who accepted the privacy policy and played the first game: the menu as a
        /// returning player sees it.</summary>
        public static Session Consented()
        {
            Session session = new Session();
            session.Run("frames 1");
            UnityEngine.PlayerPrefs.SetInt("AcceptedPrivacyPolicy", 1);
            ProfileManager.SetFirstGame();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Main menu");
            session.Run("frames 2");
            return session;
        }

        /// <summary>Runs the commands, one a line, and returns what they printed.</summary>
        public string Run(string commands)
        {
            int from = output.GetStringBuilder().Length;
            foreach (string line in commands.Split('\n'))
            {
                interpreter.Execute(line);
            }
            return output.ToString().Substring(from);
        }

        public void Dispose()
        {
            UnityEngine.Host.Reset();
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }
    }
}
