// The start: does the host's part of Unity. It registers a builder for each scene that the game
// loads, loads "Main menu", runs frames and reads the player's typed commands.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "userdata";
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            Start(data);
            new Interpreter(Console.Out).Run(Console.In);
            Host.Quit();
            return 0;
        }

        /// <summary>Registers the scenes, points the data folder and opens the main menu (loaded, then started).</summary>
        public static void Start(string dataFolder)
        {
            Host.Reset();
            Host.DataPath = Path.GetFullPath(dataFolder);
            Host.RegisterScene("Main menu", 0, MainMenuScene.Build);
            Host.RegisterScene("LoadingScreen", 1, LoadingScreenScene.Build);
            Host.RegisterScene("Intro", 2, IntroScene.Build);
            Host.RegisterScene("Game", 3, GameScene.Build);
            Host.RegisterScene("Credits", 4, CreditsScene.Build);
            SceneManager.LoadScene("Main menu");
            Host.RunFrames(2);
        }
    }
}
